/*
 * Finds a view model key's position in an OrderedDictionary by comparing references, and returns
 * -1 when the key is absent.
 */
using System.Collections.Specialized;
using Ui.Base;

public static class OrderedDictionaryExtension
{
	public static int IndexOfKey( this OrderedDictionary dictionary, AViewModel requaredKey )
	{
		var keys = new object[dictionary.Keys.Count];
		dictionary.Keys.CopyTo( keys, 0 );
		for ( int i = 0; i < keys.Length; i++ )
		{
			if ( keys[i] == requaredKey )
			{
				return i;
			}
		}
		return -1;
	}
}
