/*
 * Builds a per-category lookup of Unity resources. Subclasses give a root folder, and Load walks
 * each value of the TCategory enum, loads every TResource from the subfolder named after that
 * value, and keys each asset by its name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Services
{
	public abstract class AResourceManagere<TCategory, TResource> where TResource : UnityEngine.Object 
	{
		protected readonly Dictionary<TCategory, Dictionary<string, TResource>> Resources = new Dictionary<TCategory, Dictionary<string, TResource>>();
		protected AResourceManagere()
		{
		}
		protected abstract string Directory
		{
			get;
		}
		protected void Load()
		{
			foreach ( var category in Enum.GetValues( typeof( TCategory ) ) )
			{
				var dictionary = new Dictionary<string, TResource>();
				// Add throws on a repeated key, so calling Load twice throws, and so do two assets
				// with the same name in one folder.
				Resources.Add( ( TCategory )category, dictionary );
				var items = UnityEngine.Resources.LoadAll<TResource>( Path.Combine( Directory, category.ToString() ) );
				foreach ( var item in items )
				{
					dictionary.Add( item.name, item );
				}
			}
		}
	}
}
