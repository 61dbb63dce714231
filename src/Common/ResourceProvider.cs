/*
 * A ScriptableObject asset, created from the editor's Create menu, that gathers references to
 * prefabs, sprites, color sets and other assets set in the inspector. Fields are grouped into
 * regions. The nested color set can also be read from JSON, with each Color32 passed through a
 * custom converter.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Ui.Base;
using Ui.Quests;
using Ui.Events;
using Services.Notifications;
using System.Collections.Generic;
using Services.StuffObtainigService;
using Ui.MetaMap.Bubble;
using Utils.Serialization;
using Ui.Department;
using Ui.Common;
using Ui.Customization;
using Ui.ColorSelector;
using Ui.CharacterMenu;
using Ui.Office;
using Ui.Collection;

namespace Common
{
	[CreateAssetMenu(fileName = "ResourceProvider", menuName = "ResourceProvider", order = 20)]
	public class ResourceProvider : ScriptableObject
	{
		#region Bundles

		/// <summary>
		/// Color sets for bubble views: one for characters, and one each for locations shown as
		/// available or unavailable.
		/// </summary>
		public BubbleViewColorSet CharacterBubbleColorSet;
		public BubbleViewColorSet AvailableLocationBubbleColorSet;
		public BubbleViewColorSet UnavailableLocationBubbleColorSet;
		public BubbleView BubbleView;

		/// <summary>
		/// Button sprite sets for three kinds of notification: office, quest and gift.
		/// </summary>
		public NotificationShowOptions.ButtonSpritesSet OfficeNotificationButtonSpriteSet;
		public NotificationShowOptions.ButtonSpritesSet QuestNotificationButtonSpriteSet;
		public NotificationShowOptions.ButtonSpritesSet GiftNotificationButtonSpriteSet;

		public Sprite BucksImage;
		public Sprite BucksIcon;
		public Sprite GoldImage;
		public Sprite BundleOpenDialogImage;

		public Sprite MaleAvatar;
		public Sprite FemaleAvatar;

		public ClickCircleView ClickCircleView;

		public AvatarCameraComponent AvatarCameraComponent;

		public MenuButtonView MenuButtonView;

		public DepartmentCardView DepartmentCardView;

		public ButtonView ButtonView;

		public TaskCardView TaskCardView;

		public QuestButtonView QuestButtonView;

		public StageView StageView;

		public LocationTypeSelectorButton LocationTypeSelectorButton;

		public ItemPatternButtonView ItemPatternButton;

		public SubCategorySelectorButtonView SubCategorySelectorButtonView;

		public CategorySelectorButtonView CategorySelectorButtonView;

		public ItemSelectorButtonView ItemSelectorButtonView;

		/// <summary>
		/// Both fields have the ItemCard type and are set independently.
		/// </summary>
		public ItemCard LookUpItemView;

		public ItemCard InteriorItemView;

		/// <summary>
		/// Serializable lets Unity save this type inside the asset, and JsonProperty maps
		/// snake_case keys such as bg_color onto the fields.
		/// </summary>
		[Serializable]
		public class BubbleViewColorSet
		{
			[JsonProperty( "title_color" )]
			[JsonConverter( typeof( UnityColor32Converter ) )]
			public Color32 TitleColor;

			[JsonProperty( "message_color" )]
			[JsonConverter( typeof( UnityColor32Converter ) )]
			public Color32 MessageColor;

			[JsonProperty( "bg_color" )]
			[JsonConverter( typeof( UnityColor32Converter ) )]
			public Color32 BackgroundColor;
		}

		#endregion

		#region NonBundles

		/// <summary>
		/// Each entry pairs a string Id with a GameObject, and the list does not keep Ids unique.
		/// </summary>
		public List<UiAttachment> UiAttachments;

		[Serializable]
		public class UiAttachment
		{
			public string Id;
			public GameObject GameObject;
		}

		#endregion

		#region Notifications

		public List<ObtainerButtonVisualizationData> ObtainersVisualizationData;

		#endregion
	}
}
