/*
 * Base for views bound to a view model. After injection, it collects child UI elements and
 * buttons, applies the UI modificators registered under the view's Id, and then signals readiness
 * to the subclass and the view model. Modificators added or removed later reach the view through
 * mapper subscriptions, which Close removes. It also lets modificators attach prefabs to named
 * elements and disable every button except the allowed ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using ModestTree;
using Services;
using Services.UiModificationService;
using Ui.ActionMenu;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Base
{
    public abstract class AView<T> : MonoBehaviour, IView, IClosable, IModView where T : class, IViewModel
    {
        [Inject]
        private T _viewModel;

        [Inject]
        private IViewOptions _viewOptions;

        [Inject]
        private DiContainer _container;

        [Inject]
        protected UiModificationService UiModificationService;

        [Inject]
        protected ResourceProvider ResourceProvider;

        /// <summary>
        /// Holds the buttons turned off by DisableControlsExcept, so EnableControls turns back on
        /// only those.
        /// </summary>
        protected readonly List<Button> DisabledbButtons = new List<Button>();

        protected List<string> AllowedButtonIds = new List<string>();

        protected List<UiEelement> UiElements;
        protected List<Button> Buttons;

        private Action<IView> _closed = it => { };

        public event Action<IView> Closed
        {
            add { _closed += value; }
            remove { _closed -= value; }
        }

        protected T ViewModel
        {
            get { return _viewModel; }
        }

        protected IViewOptions ViewOptions
        {
            get { return _viewOptions; }
        }

        protected DiContainer Container
        {
            get { return _container; }
        }

        /// <summary>
        /// The order is subclass cleanup, the view model's close hook, unsubscription, then the
        /// Closed event, so listeners see a view already unsubscribed from modificators.
        /// </summary>
        public void Close()
        {
            OnBeforeClose();
            ViewModel.ProcessBeforeViewClosed();
            if (Id != null)
            {
                UiModificationService.ModificatorAppliedMapper.Unsubscribe(Id, OnModificatorApplyed);
                UiModificationService.ModificatorUnapliedMapper.Unsubscribe(Id, OnModificatorUnapplyed);
            }
            _closed(this);
        }

        protected abstract void OnViewModelReady();

        protected abstract void OnBeforeClose();

        /// <summary>
        /// Static, so every view of the same T shares one value, set by the latest Prepare.
        /// </summary>
        protected static string Id { get; set; }

        /// <summary>
        /// Prepare runs before OnViewModelReady, so subclasses find UiElements, Buttons and Id
        /// filled in.
        /// </summary>
        [Inject]
        private void PostInject()
        {
            Prepare();
            OnViewModelReady();
            ViewModel.ProcessViewReady();
        }

        private void Prepare()
        {
            InitSubElements();
            // The type must carry ViewDefinitionAttribute, inherited ones included; without it the
            // cast yields null and reading Id throws.
            var attributeValues = GetType().GetCustomAttributes(typeof (ViewDefinitionAttribute), true);
            var attributeValue = attributeValues.FirstOrDefault();

            var attribute = attributeValue as ViewDefinitionAttribute;
            Id = attribute.Id;
            if (Id != null)
            {
                var modificators = UiModificationService.GetModificators(Id);
                modificators.ForEach(it => { it.Apply(this); });
                UiModificationService.ModificatorAppliedMapper.Subscribe(Id, OnModificatorApplyed);
                UiModificationService.ModificatorUnapliedMapper.Subscribe(Id, OnModificatorUnapplyed);
            }
        }

        protected virtual void InitSubElements()
        {
            // Inactive children are included, so elements hidden now can still be found by id.
            UiElements = GetComponentsInChildren<UiEelement>(true).ToList();
            Buttons = GetComponentsInChildren<Button>(true).ToList();
        }

        private void OnModificatorUnapplyed(KeyValuePair<string, AUiModificator> keyValuePair)
        {
            keyValuePair.Value.Unapply(this);
        }

        private void OnModificatorApplyed(KeyValuePair<string, AUiModificator> keyValuePair)
        {
            keyValuePair.Value.Apply(this);
        }

        public virtual GameObject Attach(string elementId, string attachmentId, Vector3 offset, Vector3 rotation, Vector2 anchor)
        {
            // An unknown elementId returns null, but an unknown attachmentId makes First throw.
            var element = UiElements.FirstOrDefault(it => it.Id == elementId);
            if (element == null)
            {
                return null;
            }
            var attachmentPrefab = ResourceProvider.UiAttachments.First(it => it.Id == attachmentId).GameObject;
            var attachment = Instantiate(attachmentPrefab, element.transform);
            var rectTransform = (RectTransform)attachment.transform;
            // Both anchors sit at one point, so anchoredPosition is the offset from that point of
            // the element.
            rectTransform.anchorMin = rectTransform.anchorMax = anchor;
            rectTransform.anchoredPosition = offset;
            rectTransform.rotation = Quaternion.Euler(rotation);
            return attachment;
        }

        public virtual void Unattach(GameObject attachment)
        {
            if (attachment == null)
            {
                return;
            }

            Destroy(attachment);
        }

        public virtual void EnableControls()
        {
            DisabledbButtons.ForEach(it => { it.enabled = true; });
            DisabledbButtons.Clear();
            AllowedButtonIds = null;
        }

        /// <summary>
        /// A button stays enabled only if it has a UiElementButton whose Id is in allowedElements;
        /// buttons without one are always disabled. Setting enabled to false stops the button
        /// taking input but leaves it shown.
        /// </summary>
        public virtual void DisableControlsExcept(List<string> allowedElements)
        {
            foreach (var button in Buttons)
            {
               
                var element = button.GetComponent<UiElementButton>();
                if (element != null && allowedElements.Contains(element.Id))
                {
                    continue;
                }
                DisabledbButtons.Add(button);
                button.enabled = false;
            }
        }
        
        GameObject IView.gameObject { get { return gameObject; } }

        /// <summary>
        /// Unapplies all current modificators first, then applies them all again in the same order.
        /// </summary>
        protected void ReapplyModificators()
        {
            var modificators = UiModificationService.GetModificators(Id).ToList();
            modificators.ForEach(it => { it.Unapply(this); });
            modificators.ForEach(it => { it.Apply(this); });
        }
        
    }
}
