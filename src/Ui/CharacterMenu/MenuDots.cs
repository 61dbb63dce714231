/*
 * Builds one page-indicator dot per page and dims every dot except the current one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ui.CharacterMenu
{
	public class MenuDots : MonoBehaviour
	{
		[SerializeField] private Image _pageDotImagePrefab;
		private const int SHADING_PERCENTAGE_OF_NOT_CURRENT_PAGE_DOT = 40;

		public void InitializePagesDots(int current, int total)
		{
			for (var i = 0; i < total; i++)
			{
				var dotImage = Instantiate(_pageDotImagePrefab, Vector3.zero, Quaternion.identity, transform);
				if (i != current)
				{
					var color = dotImage.color;
					// Alpha runs from 0 to 1, so an alpha of 1 becomes 1 / 100 * 40 = 0.4, which
					// is 40 percent.
					color.a = (color.a / 100) * SHADING_PERCENTAGE_OF_NOT_CURRENT_PAGE_DOT;
					dotImage.color = color;
				}
			}
		}
	}
}
