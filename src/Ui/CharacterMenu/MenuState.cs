/*
 * Holds the button list of a menu level together with its page layout and the current page index,
 * which starts at zero.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Ui.CharacterMenu
{
	public class MenuState
	{
		public List<MenuButtonViewModel> Data;
		public ushort Page;
		public PagesConfigurationData PagesConfiguration;

		public MenuState(List<MenuButtonViewModel> data, PagesConfigurationData pagesConfiguration)
		{
			Data = data;
			Page = 0;
			PagesConfiguration = pagesConfiguration;
		}

		public void SwitchToNextPage()
		{
			// The index wraps around: with 3 pages it goes 0, 1, 2, 0. With a PagesCount of 0 or 1
			// the test fails and the index stays at 0.
			if (Page < PagesConfiguration.PagesCount - 1)
			{
				++Page;
			}
			else
			{
				Page = 0;
			}
		}

		public class PagesConfigurationData
		{
			public int PagesCount;
			public int ItemsPerPage;
			public bool IsRoot;

			public PagesConfigurationData(int pagesCount, int itemsPerPage, bool isRoot)
			{
				PagesCount = pagesCount;
				ItemsPerPage = itemsPerPage;
				IsRoot = isRoot;
			}
		}
	}
}
