/*
 * Gates purchases priced in soft coins, hard bucks, recyclates or a soft-plus-hard mix, and calls
 * the caller's buyAction only once the player's balance covers the price. Each public BuyFor
 * method rejects negative prices, optionally shows a yes/no confirmation built from a key set,
 * then compares the price with CharacterStatsModel. When coins fall short, MoneyExchangeService
 * prices the shortfall in bucks, a dialog offers the trade, and on acceptance the bucks purchase
 * and the coin exchange run before buyAction. When bucks fall short, the shop opens and the
 * balance is checked again when it closes. No balance is changed directly here; the exchange
 * service handlers are attached per request just before the request is sent.
 */
using System;
using UnityEngine;
using Zenject;
using Ui;
using Ui.Shop;
using Ui.YesNoDialog;
using Ui.Base;

using Common;
using ModestTree.Util;

using Assets.Scripts.Services;

using Ui.Mainscreen;

using Services.Dialogs;

namespace Services
{
    public class BuyForGameCurrencyService
    {
        [Inject]
        private readonly CharacterStateService _characterStateService;
        
        [Inject]
        private readonly MoneyExchangeService _moneyExchangeService;

        [Inject]
        private readonly UiManager _uiManager;

        [Inject]
        private readonly ResourceProvider _resourceProvider;

        [Inject]
        private readonly ImageManager _imageManager;

        [Inject]
        private readonly ContextMessageManager _contextMessageManager;

        /// <summary>
        /// Groups confirmation key sets by payment kind so BuyAutoDetectPaymentType can pick the
        /// one that matches the price mix; a null set skips that confirmation.
        /// </summary>
        public class PaymentAskKeySet
        {
            public YesNoDialogViewOptions.KeySet SoftKeys { get; private set; }
            public YesNoDialogViewOptions.KeySet HardKeys { get; private set; }
            public YesNoDialogViewOptions.KeySet MultiKeys { get; private set; }

            public PaymentAskKeySet(
                YesNoDialogViewOptions.KeySet softKeys,
                YesNoDialogViewOptions.KeySet hardKeys,
                YesNoDialogViewOptions.KeySet multiKeys)
            {
                SoftKeys = softKeys;
                HardKeys = hardKeys;
                MultiKeys = multiKeys;
            }
        }

        /// <summary>
        /// With a key set, the amount is passed twice as dialog format arguments and the yes button
        /// shows a coin icon.
        /// </summary>
        public void BuyForSoftCurrency(int amount, Action buyAction, YesNoDialogViewOptions.KeySet ask = null)
        {
            if (amount < 0) {
                throw new Exception ("Soft price must be positive");
            }

            if (ask == null)
            {
                BuyForSoftAction (amount, buyAction);
            }
            else
            {
                // buyAction is reached only if the player presses yes; pressing no ends the
                // purchase here.
                _uiManager.ShowWindow<YesNoDialogView> (
                    new YesNoDialogViewOptions (
                        ask,
                        yesButtonPressed => { if (yesButtonPressed) BuyForSoftAction (amount, buyAction); },
                        new object[] { amount },
                        new object[] { amount },
                        iconSpriteYes : _imageManager.GetSprite (ImageManager.SpriteType.CurrencyIcons,
                                                                 "icon_coin")
                    )
                );
            }
        }

        public void BuyForHardCurrency(int amount, Action buyAction, YesNoDialogViewOptions.KeySet ask = null)
        {
            if (amount < 0) {
                throw new Exception ("Hard price must be positive");
            }

            if (ask == null)
            {
                BuyForHardAction (amount, buyAction);
            }
            else
            {
                _uiManager.ShowWindow<YesNoDialogView> (
                    new YesNoDialogViewOptions (
                        ask,
                        yesButtonPressed => { if (yesButtonPressed) BuyForHardAction (amount, buyAction); },
                        new object[] { amount },
                        new object[] { amount },
                        iconSpriteYes : _imageManager.GetSprite (ImageManager.SpriteType.CurrencyIcons,
                                                                 "icon_buck")
                    )
                );
            }
        }

        /// <summary>
        /// Unlike the soft and hard paths, this takes a cancelAction, but it runs only when the
        /// confirmation dialog is declined. It is not called without a dialog or when a shortage
        /// shows the notice.
        /// </summary>
        public void BuyForResoucesCurrency(int amount, Action buyAction, Action cancelAction, YesNoDialogViewOptions.KeySet ask = null)
        {
            if (amount < 0) {
                throw new Exception ("Resouces price must be positive");
            }
            
            if (ask == null)
            {
                BuyForResoucesAction (amount, buyAction);
            }
            else
            {
                _uiManager.ShowWindow<YesNoDialogView> (
                    new YesNoDialogViewOptions (
                        ask,
                        yesButtonPressed => { 
                            if (yesButtonPressed) BuyForResoucesAction (amount, buyAction); 
                            else cancelAction();  
                        } ,
                        new object[] { amount },
                        new object[] { amount },
                        iconSpriteYes : _imageManager.GetSprite (ImageManager.SpriteType.CurrencyIcons,
                                                                 "icon_recycle")
                    )
                );
            }
        }

        /// <summary>
        /// One combined confirmation is shown with soft and hard as format arguments, and the two
        /// balance checks then run in sequence through BuyForMultiAction.
        /// </summary>
        public void BuyForMultyCurrency(int soft, int hard, Action buyAction, YesNoDialogViewOptions.KeySet ask = null)
        {
            if (soft < 0)
            {
                throw new Exception("Soft price must be positive");
            }
            if (hard < 0)
            {
                throw new Exception("Hard price must be positive");
            }
            if (ask == null)
            {
                BuyForMultiAction(soft, hard, buyAction);
            }
            else
            {
                _uiManager.ShowWindow<YesNoDialogView>(new YesNoDialogViewOptions(ask,
                    yesButtonPressed => { if (yesButtonPressed) BuyForMultiAction(soft, hard, buyAction); }, new object[] { soft, hard }));
            }
        }

        public void BuyAutoDetectPaymentType(int soft, int hard, Action buyAction, PaymentAskKeySet paymentAskKeySet = null)
        {
            if (soft < 0)
            {
                throw new Exception("Soft price must be positive");
            }
            if (hard < 0)
            {
                throw new Exception("Hard price must be positive");
            }

            // Example: soft 100 and hard 0 take the soft path with SoftKeys; soft 50 and hard 5
            // take the combined path with MultiKeys; both zero call buyAction at once with no
            // dialog or check.
            if (soft > 0 && hard > 0)
            {
                BuyForMultyCurrency(soft, hard, buyAction, paymentAskKeySet == null ? null : paymentAskKeySet.MultiKeys);
            }
            else if (soft > 0)
            {
                BuyForSoftCurrency(soft, buyAction, paymentAskKeySet == null ? null : paymentAskKeySet.SoftKeys);
            }
            else if (hard > 0)
            {
                BuyForHardCurrency(hard, buyAction, paymentAskKeySet == null ? null : paymentAskKeySet.HardKeys);
            }
            else
            {
                buyAction();
            }
        }

        private void BuyForSoftAction(int amount, Action buyAction)
        {
            // No coins are deducted here; on success buyAction is simply invoked.
            if (_characterStateService.CharacterStatsModel.Coins >= amount) {
                buyAction ();
            } else {
                OnNotEnoughSoftCurrency (amount, buyAction);
            }
        }

        /// <summary>
        /// Turns the shortfall into a bucks price. amount becomes price minus current coins, so a
        /// price of 300 with 120 coins asks the exchange for the cost of 180. The reply comes back
        /// through events, so one-shot handlers carry the flow forward.
        /// </summary>
        void OnNotEnoughSoftCurrency(int amount, Action buyAction)
        {
            //show local message: not enough soft, would you like to buy it for Hard?
            amount -= _characterStateService.CharacterStatsModel.Coins;
            // Declared as null first so the lambda can refer to itself when it unsubscribes.
            Action<int> askForMoneyExchangeAction = null;
            askForMoneyExchangeAction = hard =>
            {
                _moneyExchangeService.SoftPriceReceived -= askForMoneyExchangeAction;
                MoneyExchangeServiceOnSoftPriceReceived(amount, hard, buyAction);
            };

            Action<string> askForPriceErrorHandler = null;
            // On a pricing error both handlers are removed and the purchase ends without
            // buyAction.
            askForPriceErrorHandler = new Action<string>(s =>
            {
                _moneyExchangeService.SoftPriceReceived -= askForMoneyExchangeAction;
                _moneyExchangeService.PriceReceivingError -= askForPriceErrorHandler;
            });

            _moneyExchangeService.SoftPriceReceived += askForMoneyExchangeAction;
            _moneyExchangeService.PriceReceivingError += askForPriceErrorHandler;

            // Handlers are attached before the request so a reply raised during this call is not
            // missed.
            _moneyExchangeService.GetSoftCurrencyPrice (amount);
        }

        /// <summary>
        /// soft is the coin shortfall and hard its bucks price. Accepting goes through
        /// BuyForHardCurrency without a confirmation, so a bucks shortage leads to the shop. Once
        /// the bucks suffice, MoneyExchanger obtains the coins and only then runs buyAction.
        /// </summary>
        private void MoneyExchangeServiceOnSoftPriceReceived(int soft, int hard, Action buyAction)
        {
            _uiManager.ShowWindow<YesNoDialogView>(
                new YesNoDialogViewOptions("dialog_title_not_enough_soft",
                    "dialog_description_not_enough_soft",
                    "dialog_button_not_enough_soft_ok",
                    yesButtonPressed =>
                    {
                        if (yesButtonPressed)
                            BuyForHardCurrency(hard,
                                () => { MoneyExchanger(soft, buyAction); });
                    },
                    null,
                    new object[] { soft, hard },
                    new object[] { hard },
                    iconSprite: _resourceProvider.GoldImage,
                    iconSpriteYes: _resourceProvider.BucksIcon
                )
            );
        }

        /// <summary>
        /// Trades bucks for amount coins. buyAction runs on SoftCurrencyObtained; on
        /// BuySoftCurrencyError both handlers are removed and buyAction never runs.
        /// </summary>
        private void MoneyExchanger(int amount, Action buyAction)
        {
            Action moneyExchangeAction = null;
            moneyExchangeAction = () =>
            {
                _moneyExchangeService.SoftCurrencyObtained -= moneyExchangeAction;
                buyAction();
            };

            Action<string> moneyExchangeErrorHandler = null;
            moneyExchangeErrorHandler = (errorMessage) =>
            {
                _moneyExchangeService.BuySoftCurrencyError -= moneyExchangeErrorHandler;
                _moneyExchangeService.SoftCurrencyObtained -= moneyExchangeAction;
            };

            _moneyExchangeService.BuySoftCurrencyError += moneyExchangeErrorHandler;
            _moneyExchangeService.SoftCurrencyObtained += moneyExchangeAction;
            
            _moneyExchangeService.BuySoftCurrency(amount);
        }

        private void BuyForHardAction(int amount, Action buyAction)
        {
            if (_characterStateService.CharacterStatsModel.Bucks >= amount) {
                buyAction ();
            } else {
                // show not enough dialog 
                _uiManager.ShowWindow<YesNoDialogView>(new YesNoDialogViewOptions("dialog_title_not_enough_hard",
                    "dialog_description_not_enough_hard",
                    "dialog_button_not_enough_hard_ok",
                    yesButtonPressed =>
                    {
                        // Declining the not-enough-bucks dialog ends the purchase without calling
                        // buyAction.
                        if (yesButtonPressed)
                            ShowShop(amount, buyAction);
                    } ,
                    iconSprite: _resourceProvider.BucksImage
                ));                                                               
            }
        }

        void ShowShop(int amount, Action buyAction)
        {
            _uiManager.ShowWindow<ShopView>(
                new ShopViewOptions(
                    shopType: ShopType.Shop, 
                    offerType: OfferType.Bucks, 
                    closeAction : () => {
                        // Bucks are checked again on close because the player may have bought some
                        // in the shop; if still short, only a warning is logged.
                        if (_characterStateService.CharacterStatsModel.Bucks >= amount) {
                            buyAction ();
                        } else {
                            UnityEngine.Debug.LogWarning ("Player did not buy enough money.");
                        }
                    }
                )
            );
        }

        private void BuyForResoucesAction(int amount, Action buyAction)
        {
            // A shortage shows a neutral context notice instead of a dialog, and the purchase
            // ends.
            if (_characterStateService.CharacterStatsModel.Recyclates >= amount)
                buyAction();
            else
                _contextMessageManager.ShowNeutral("notice_recyclates_not_enough");
        }

        /// <summary>
        /// Nests the checks. The soft check, with its exchange offer, runs first, and its callback
        /// starts the hard check without a confirmation. The final buyAction therefore runs only
        /// after both pass. For example, soft 200 and hard 10 with 150 coins first trades for 50
        /// coins, then checks 10 bucks.
        /// </summary>
        void BuyForMultiAction(int soft, int hard, Action buyAction)
        {
            Action subBuyAction = () => {
                BuyForHardCurrency(hard, buyAction);
            };

            BuyForSoftCurrency(soft, subBuyAction);
        }
    }
}
