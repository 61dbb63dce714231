/*
 * Serializable data for drawing an obtain button: ObtainerButtonVisualizationData pairs an
 * ObtainerType with a ButtonVisualizationData. That holds the button's background, main text key
 * and objects, icon, header key and press-one-more-time key.
 */
using System;
using UnityEngine;

namespace Services.StuffObtainigService
{
	[Serializable]
	public class ObtainerButtonVisualizationData 
	{
		public ObtainerType ObtainerType;
		public ButtonVisualizationData ButtonVisualizationData;

		public ObtainerButtonVisualizationData(ObtainerType obtainerType, ButtonVisualizationData buttonVisualizationData)
		{
			ObtainerType = obtainerType;
			ButtonVisualizationData = buttonVisualizationData;
		}
	}

	[Serializable]
	public class ButtonVisualizationData
	{
		public Sprite BackgroundImage;
		public string MainTextKey;
		public object[] MainTextObjects;

		public Sprite IconImage;
		public string HeaderTextKey;
		public string PressOneMoreTimeTextKey;

		/// <summary>
		/// Only the background and main text key are required; every other field defaults to null
		/// when omitted.
		/// </summary>
		public ButtonVisualizationData(Sprite backgroundImage, string mainTextKey, 
			object[] mainTextObjects = null, 
			Sprite iconImage = null, 
			string headerTextKey = null, 
			string pressOneMoreTimeTextKey = null)
		{
			BackgroundImage = backgroundImage;
			MainTextKey = mainTextKey;
			MainTextObjects = mainTextObjects;
			IconImage = iconImage;
			HeaderTextKey = headerTextKey;
			PressOneMoreTimeTextKey = pressOneMoreTimeTextKey;
		}
	}
}
