/*
 * Opens the get-content window for an item and brings the customization screen back once that
 * window is closed. Zenject must inject the UiManager and then call OnPostInject, which subscribes
 * to interface closing, before GetItem can restore customization.
 */
using Ui;
using Ui.Base;
using Ui.GetContent;
using Zenject;

namespace Services.StuffObtainigService
{
	public class StuffObtainigService
	{
		[Inject] private UiManager _uiManager;
		private UiManager.ViewDefinitionProvider _defProvider;

		/// <summary>
		/// Customization is hidden first, so the get-content window shows without it until the
		/// window is closed.
		/// </summary>
		public void GetItem(IObtainableItem obtainableItem)
		{
			_uiManager.HideCustomization();
			_uiManager.ShowWindow<GetContentView>(new GetContentViewOptions("getcontent_subtitle_info", obtainableItem));
		}
		[Inject]
		private void OnPostInject()
		{
			_defProvider = new UiManager.ViewDefinitionProvider();
			_uiManager.InterfaceClosed += UiManagerOnInterfaceClosed;
		}

		/// <summary>
		/// Fires for every interface that closes. The id is mapped to its view type, and only
		/// GetContentView brings customization back.
		/// </summary>
		private void UiManagerOnInterfaceClosed(string id)
		{
			if (_defProvider.GetViewDefinition(id) == typeof(GetContentView))
			{
				_uiManager.ShowCustomization();
			}
		}
	}
}
