/*
 * Caller-supplied settings for one notification: which buttons appear, the background color,
 * header key, message text, title image and how the icon is styled.
 */
namespace Services.Notifications {
	using UnityEngine;
	using System;

	public class NotificationShowOptions {
		public Sprite TitleImageSprite;
		public NotificationType NotificationType;
		public Color BackgroundColor;
		/// <summary>
		/// A localization key that the view resolves; Message, by contrast, is shown as literal
		/// text.
		/// </summary>
		public string HeaderLocalizationKey;
		public string Message;

		public ButtonSpritesSet YesButtonSpriteSet;
		public ButtonSpritesSet NoButtonSpriteSet;

		public IconModeEnum IconMode;

		/// <summary>
		/// Icon mode defaults to Avatar, and omitted button sprite sets stay null, which makes
		/// NotificationView keep the button sprites it already has.
		/// </summary>
		public NotificationShowOptions(NotificationType notificationType,
		                               Color backgroundColor,
		                               string headerLocalizationKey,
		                               string message,
		                               Sprite titleImageSprite,
		                               IconModeEnum iconMode = IconModeEnum.Avatar,
		                               ButtonSpritesSet yesButtonSpriteSet = null,
		                               ButtonSpritesSet noButtonSpriteSet = null) {
			IconMode = iconMode;
			NotificationType = notificationType;
			BackgroundColor = backgroundColor;
			HeaderLocalizationKey = headerLocalizationKey;
			Message = message;
			TitleImageSprite = titleImageSprite;

			YesButtonSpriteSet = yesButtonSpriteSet;
			NoButtonSpriteSet = noButtonSpriteSet;
		}

		[Serializable]
		public class ButtonSpritesSet {
			public Sprite Icon;
			public Sprite Background;
		}

		/// <summary>
		/// Selects avatar styling, a size-fitted icon, or a plain image in NotificationView.
		/// </summary>
		public enum IconModeEnum {
			Avatar, Icon, ImageTmp
		}
	}
}
