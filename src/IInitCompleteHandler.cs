/*
 * Implemented by objects that are told through HandleInitComplete that initialization has
 * completed.
 */
using UnityEngine;

public interface IInitCompleteHandler
{
	void HandleInitComplete();
}
