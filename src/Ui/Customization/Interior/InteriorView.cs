/*
 * Interior editing screen. Selecting an item previews it on the map: floors and walls replace the
 * current ones, and other objects are placed through the obtaining service. The view's stock
 * button follows whether that selection can be placed. On open the view model records the first
 * floor and the first wall object so a preview can be undone. TryToPlace checks stock and type
 * limit, then sends floor or walls to the server or starts relocating the placed object. Closing
 * without placing rolls the preview back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Map;
using Map.Objects.Static.Definitions;
using Map.Obstacles;
using Services;
using Services.Inventory;
using Services.Network;
using Services.Network.Responses.MultiplayerService;
using Services.StuffObtainigService;
using Ui.Base;
using Ui.Customization;
using Ui.Mainscreen;
using Ui.Utils;
using Ui.Utils.ASelector;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Input;
using Map.Objects.Static;

namespace Ui.Customization.Interior
{
	[ViewDefinition("Ui/Panels/Interior", "interior")]
	public sealed class InteriorView : ACustomizationView<InteriorViewModel>
	{
		[SerializeField] private ActiveInactiveButtonComponent _fromStockButton;

		public InteriorView()
		{
		}

		protected override void OnViewModelReady()
		{
			// Subscribes before the base setup, then pushes the current Placeble once so the
			// button starts in step with the selection.
			ViewModel.PlacebleChangedEvent += ViewModelOnPlacebleChangedEvent;
			base.OnViewModelReady();
			ViewModelOnPlacebleChangedEvent(ViewModel.Placeble);
		}

		private void ViewModelOnPlacebleChangedEvent(bool b)
		{
			_fromStockButton.Active = b;
		}

		public void PlaceButton()
		{
			ViewModel.TryToPlace();
		}
	}

	public sealed class InteriorViewModel : ACustomizationViewModel
	{
		[Inject] private ItemInventoryService _itemInventoryService;
		[Inject] private ObjectsObtainingService _objectsObtainingService;
		[Inject] private ContextMessageManager _contextMessageManager;
		[Inject] private MapModel _mapModel;
		[Inject] private ObjectsInteractionHandler _objectsInteractionHandler;
		[Inject] private NetworkService _networkService;
		[Inject] private MapObjectFocusComponent _mapObjectFocusComponent;
		[Inject] private StuffObtainigService _stuffObtainigService;

		/// <summary>
		/// Definition and color pattern of a floor or wall, kept so the original can be restored.
		/// </summary>
		private class ObjectData
		{
			public ObjectData(StaticObjectDefinition definition, string color)
			{
				Definition = definition;
				Color = color;
			}

			public StaticObjectDefinition Definition { get; private set; }
			public string Color { get; private set; }
		}

		private ObjectData _initialWalls;
		private ObjectData _initialFloor;

		private StaticObjectModel _targetedStaticObjectModel;
		private StaticObjectDefinition _selectedItemDefinition;
		/// <summary>
		/// Set by TryToPlace so that closing keeps the committed change instead of rolling it back.
		/// </summary>
		private bool _doNotDestroy;

		protected override string CantObtainWarningKey
		{
			get { return "notice_interior_limit_reached"; }
		}

		public event Action<bool> PlacebleChangedEvent = a => { };

		/// <summary>
		/// Undoes the previous selection's preview; objectData is the next selection, or null on
		/// close. A previous floor restores the recorded floor unless the next item is a floor, and
		/// walls work the same way. All other cases call RemoveObject, including a floor followed
		/// by a floor. Does nothing before the first selection.
		/// </summary>
		private void Rollback(ObjectData objectData = null)
		{
			if (_selectedItemDefinition == null)
			{
				return;
			}

			if (_selectedItemDefinition.ObstacleMask == ObstacleMask.Floor
			    && (objectData == null || objectData.Definition.ObstacleMask != ObstacleMask.Floor))
			{
				_mapModel.ReplaceFloor(new FloorSetResponse
				{
					pattern_id = _initialFloor.Color,
					item_id = _initialFloor.Definition.Id
				});
			}
			else if (_selectedItemDefinition.ObstacleMask == ObstacleMask.Wall
			         && (objectData == null || objectData.Definition.ObstacleMask != ObstacleMask.Wall))
			{
				_mapModel.ReplaceAllWalls(new WallsSetResponse
				{
					pattern_id = _initialWalls.Color,
					item_id = _initialWalls.Definition.Id
				});
			}
			else
			{
				_objectsObtainingService.RemoveObject();
			}
		}

		protected override void OnItemSelected()
		{
			StaticObjectDefinition StaticObjectDefinition
				= (StaticObjectDefinition)SelectedItem.Definition;
			// Rollback must run before _selectedItemDefinition is overwritten, because it reads
			// the previous definition.
			Rollback(new ObjectData(StaticObjectDefinition, SelectedItem.ColorPattern.Id));
			_selectedItemDefinition = StaticObjectDefinition;
			if (_selectedItemDefinition.ObstacleMask == ObstacleMask.Floor)
			{
				_mapModel.ReplaceFloor(new FloorSetResponse
				{
					pattern_id = SelectedItem.ColorPattern.Id,
					item_id = _selectedItemDefinition.Id
				});
			}
			else if (_selectedItemDefinition.ObstacleMask == ObstacleMask.Wall)
			{
				_mapModel.ReplaceAllWalls(new WallsSetResponse
				{
					pattern_id = SelectedItem.ColorPattern.Id,
					item_id = _selectedItemDefinition.Id
				});
			}
			else
			{
				_objectsObtainingService.RemoveObject();
				_objectsObtainingService.PlaceObject(_selectedItemDefinition,
					SelectedItem.ColorPattern.Id);
			}

			PlacebleChangedEvent.Invoke(Placeble);
		}

		/// <summary>
		/// Floors and walls need only one obtained. Other objects need a free copy (Obtained minus
		/// Used) and room under Limit. E.g. Obtained 3, Used 1, Limit 5, UsedOfThisType 5 gives
		/// false. SelectedItem must be an InteriorItem.
		/// </summary>
		public bool Placeble
		{
			get
			{
				InteriorItem interiorItem = (InteriorItem)SelectedItem;
				if (interiorItem.IsFloorOrWall)
				{
					return interiorItem.Obtained.Value > 0;
				}

				return interiorItem.Obtained.Value - interiorItem.Used.Value > 0
				       && interiorItem.Limit - interiorItem.UsedOfThisType.Value > 0;
			}
		}

		public override Services.CategoriesService.CategoryServiceInstance CategoryServiceInstance
		{
			get { return CategoriesService.Interior; }
		}

		public override bool SelectedItemApplied
		{
			// Interior items are never reported as already applied.
			get { return false; }
		}

		public override IEnumerable<IItem> AllItems
		{
			get { return _itemInventoryService.Objects; }
		}

		/// <summary>
		/// Repeats the Placeble checks, showing a notice for the first one that fails. Floors and
		/// walls go to the server. Other objects release the input lock and start relocation of the
		/// object under the reserved id, with its position corrected.
		/// </summary>
		public void TryToPlace()
		{
			InteriorItem interiorItem = (InteriorItem)SelectedItem;
			StaticObjectDefinition definition =
				(StaticObjectDefinition)(interiorItem.Definition);
			if (interiorItem.IsFloorOrWall)
			{
				if (SelectedItem.Obtained.Value <= 0)
				{
					_contextMessageManager.ShowNeutral("notice_out_of_stock");
					return;
				}
			}
			else if (SelectedItem.Obtained.Value - interiorItem.Used.Value <= 0)
			{
				_contextMessageManager.ShowNeutral("notice_out_of_stock");
				return;
			}

			if (!interiorItem.IsFloorOrWall && interiorItem.UsedOfThisType.Value >= interiorItem.Limit)
			{
				_contextMessageManager.ShowNeutral("notice_interior_limit_reached");
				return;
			}

			if (_selectedItemDefinition.ObstacleMask == ObstacleMask.Floor)
			{
				_networkService.SetFloor(SelectedItem.ItemId, SelectedItem.ColorPattern.Id);
			}
			else if (_selectedItemDefinition.ObstacleMask == ObstacleMask.Wall)
			{
				_networkService.SetWalls(SelectedItem.ItemId, SelectedItem.ColorPattern.Id);
			}
			else
			{
				_objectsInteractionHandler.Locker.RemoveLock(Locker);
				_targetedStaticObjectModel =
					_mapModel.GetObjectById(StaticObjectModel.RESERVED_ID);
				// Both relocation outcomes route to the same handler, which unsubscribes and asks
				// to close.
				_targetedStaticObjectModel.RelocationApplied +=
					TargetedStaticObjectModelOnRelocationEnded;
				_targetedStaticObjectModel.RelocationCanceled +=
					TargetedStaticObjectModelOnRelocationEnded;
				_targetedStaticObjectModel.StartRelocation();
				_targetedStaticObjectModel.CorrectPosition();
				_mapObjectFocusComponent.SetPositionBeforeLock(
					_targetedStaticObjectModel.GetPosition());
			}

			// Set before closing so OnBeforeViewClosed skips Rollback and the placed change stays.
			_doNotDestroy = true;

			InvokeCloseRequired();
		}

		private void TargetedStaticObjectModelOnRelocationEnded()
		{
			_targetedStaticObjectModel.RelocationApplied -=
				TargetedStaticObjectModelOnRelocationEnded;
			_targetedStaticObjectModel.RelocationCanceled -=
				TargetedStaticObjectModelOnRelocationEnded;
			InvokeCloseRequired();
		}

		protected override IEnumerable<IItem> Resort(IEnumerable<IItem> itemList)
		{
			// Items with any placed copy of this type come first, then more obtained patterns
			// before fewer.
			return itemList.OrderByDescending(it => it.UsedOfThisType.Value > 0)
				.ThenByDescending(it => it.ObtainedPatternsCount.Value)
				.Distinct();
		}

		public override void Apply()
		{
			// Only closes; committing happens in TryToPlace.
			InvokeCloseRequired();
		}

		public override void Cancel()
		{
			InvokeCloseRequired();
		}

		protected override void OnPostInject()
		{
			base.OnPostInject();
			MapObjectFocusComponent.LockForInteriorCustomization();
			// The first floor and the first wall-masked object are taken as originals; First
			// throws if the map has neither.
			FloorViewModel floor = _mapModel.GetAllFloors().First();
			_initialFloor = new ObjectData(floor.Definition, floor.FloorObjectData.Pattern);
			StaticObjectModel wallsObject = _mapModel.GetAllObjects().First(
				it => it.Definition.ObstacleMask == ObstacleMask.Wall);
			_initialWalls = new ObjectData(wallsObject.Definition, wallsObject.Pattern);
		}

		protected override void OnBeforeViewClosed()
		{
			if (!_doNotDestroy)
			{
				Rollback();
			}

			base.OnBeforeViewClosed();
		}
	}
}
