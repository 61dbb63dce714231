/*
 * Makes a horizontal ScrollRect act like a picker: the child whose x is nearest the viewport's
 * becomes selected, and DOTween moves the content to centre it. SetValues rebuilds the content
 * from given elements, each flagged selectable or not. HighlightAvailableElements later resets
 * those flags by child index and fades out the unselectable children. Selection only follows
 * scrolling when OnValueChanged is called, for example from the scroll rect's value event. Pointer
 * down holds off snapping and pointer up snaps to the current choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Ui.EventCreate
{
  [RequireComponent(typeof (ScrollRect))]
  public class CentralElementSelectionScrollView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
  {
    [SerializeField]
    private Texture _softMaskSprite;
    [SerializeField]
    private RectTransform _viewport;
    [SerializeField]
    private ScrollRect _scrollRect;
    private RectTransform _selectedElement;
    private bool _isContentDraggedRightNow;
    private Sequence _sequence;
    /// <summary>
    /// Maps each element to whether it may be selected. SetValues replaces it, and the
    /// SelectedElement setter reads it, so selecting before the first SetValues throws.
    /// </summary>
    private Dictionary<RectTransform, bool> _elementsSelectable;

    public event Action<RectTransform> SelectedElementChanged;

    public ScrollRect ScrollRect
    {
      get
      {
        return this._scrollRect;
      }
    }

    public RectTransform Viewport
    {
      get
      {
        return this.ScrollRect.viewport;
      }
    }

    public RectTransform Content
    {
      get
      {
        return this.ScrollRect.content;
      }
    }

    public List<RectTransform> Elements
    {
      get
      {
        // Builds a new list on every read, so editing the returned list does not change the
        // hierarchy.
        return this.Content.GetChildren().ConvertAll<RectTransform>(x => x.gameObject.GetComponent<RectTransform>());
      }
    }

    public RectTransform SelectedElement
    {
      get
      {
        return this._selectedElement;
      }
      private set
      {
        if (value == this._selectedElement)
          return;
        // An unregistered or unselectable element is refused: the old selection stays, the content
        // snaps back to it, and no event fires.
        if (!this._elementsSelectable.ContainsKey(value) || !this._elementsSelectable[value])
        {
          this.CenterOnElement(this._selectedElement);
        }
        else
        {
          this._selectedElement = value;
          this.CenterOnElement(this._selectedElement);
          Action<RectTransform> action = this.SelectedElementChanged;
          if (action == null)
            return;
          action(this._selectedElement);
        }
      }
    }

    public int IndexOfSelectedElement
    {
      get
      {
        // The position is counted only among selectable elements, in the dictionary's enumeration
        // order, and is -1 if the selection is not among them. For example, with A true, B false,
        // C true and C selected, the result is 1.
        int index = this._elementsSelectable.Where(x => x.Value).Select(x => x.Key).ToList().IndexOf(this.SelectedElement);
        return index;
      }
    }

    private void CenterOnElement(RectTransform element)
    {
      // While a finger holds the content no snap starts; OnPointerUp calls this again once the
      // drag ends.
      if (this._isContentDraggedRightNow)
        return;
      // Killing and recreating the sequence stops a running snap so two moves never fight; before
      // Start there is none to kill, and the sequence is made here.
      if (this._sequence != null)
        this._sequence.Kill(false);
      this._sequence = DOTween.Sequence();
      // A null element leaves an empty sequence, so the content stays where it is.
      if (element == null)
        return;
      float x = element.anchoredPosition.x;
      float seriousSelectionMoveDuration = 0.1f;
      // Target local x is half the content width minus the element's anchored x. For example,
      // width 1000 and element x 300 give 200, reached over 0.1 seconds.
      float num = this.Content.GetWidth() / 2f - x;
      this._sequence.Join(this.Content.DOLocalMoveX(num, seriousSelectionMoveDuration, false));
    }

    public void SetValues(List<RectTransform> elements, bool withoutSelection = false)
    {
      Dictionary<RectTransform, bool> elementsSelectable = new Dictionary<RectTransform, bool>();
      foreach (RectTransform element in elements)
        elementsSelectable.Add(element, true);
      // Every element in the list is marked selectable.
      this.SetValues(elementsSelectable, withoutSelection);
    }

    public void SetValues(
      Dictionary<RectTransform, bool> elementsSelectable,
      bool withoutSelection = false)
    {
      // Rebuilds from scratch: the old flags and content children are dropped before the new
      // elements are parented under Content.
      this._elementsSelectable = new Dictionary<RectTransform, bool>();
      this.Content.ClearChildren();
      foreach (RectTransform key in elementsSelectable.Keys)
      {
        this.InstantiateElement(key);
        this._elementsSelectable.Add(key, elementsSelectable[key]);
      }
      // With withoutSelection the previous selection and content position are left as they were.
      if (withoutSelection)
        return;
      if (this.Content.childCount != 0)
        this.SelectedElement = this.Content.GetChild(0).gameObject.GetComponent<RectTransform>();
      this.Content.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    public void HighlightAvailableElements(List<int> acceptableIndexes)
    {
      // Indexes are positions among Content's children, so they follow the order SetValues added
      // the elements, and each child is expected to carry an Image.
      List<Image> list = this.Content.GetChildren().ConvertAll<Image>(x => x.gameObject.GetComponent<Image>());
      foreach (Image image in list)
      {
        // Children outside acceptableIndexes get alpha 0 and become unselectable, and the rest get
        // alpha 1 and become selectable. For example, indexes {0, 2} over four children hide
        // children 1 and 3.
        if (!acceptableIndexes.Contains(list.IndexOf(image)))
        {
          Color color = image.color;
          color.a = 0.0f;
          image.color = color;
          this._elementsSelectable[image.gameObject.GetComponent<RectTransform>()] = false;
        }
        else
        {
          Color color = image.color;
          color.a = 1f;
          image.color = color;
          this._elementsSelectable[image.gameObject.GetComponent<RectTransform>()] = true;
        }
      }
    }

    public void OnValueChanged(float value)
    {
      // The scroll value is ignored; the selection is worked out again from child positions.
      this.UpdateSelectedElement();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
      this._isContentDraggedRightNow = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
      this._isContentDraggedRightNow = false;
      // Snaps to whatever became selected during the drag, since centring was held off while it
      // lasted.
      this.CenterOnElement(this._selectedElement);
    }

    private void Start()
    {
      // Gives CenterOnElement and OnDestroy a sequence to kill before any snap has happened.
      this._sequence = DOTween.Sequence();
    }

    private void OnDestroy()
    {
      if (this._sequence == null)
        return;
      // Kills any running snap so the tween stops moving Content once this object is gone.
      this._sequence.Kill(false);
      this._sequence = null;
    }

    private void UpdateSelectedElement()
    {
      // Keys are the absolute world x of the viewport minus that of the child; children with an
      // equal key overwrite each other, and the later one is kept.
      Dictionary<float, RectTransform> dictionary = new Dictionary<float, RectTransform>();
      foreach (Transform child in this.Content.GetChildren())
      {
        float x = child.gameObject.GetComponent<RectTransform>().position.x;
        float val1 = Math.Abs(this.Viewport.position.x) - Math.Abs(x);
        dictionary[val1] = child.gameObject.GetComponent<RectTransform>();
      }
      // An empty Content leaves the selection unchanged.
      if (dictionary.Count == 0)
        return;
      // The smallest absolute key wins. For example, with the viewport at x 5 and children at 2
      // and 7, the keys are 3 and -2, so the child at 7 is chosen.
      KeyValuePair<float, RectTransform> keyValuePair = dictionary.OrderBy(x => Math.Abs(x.Key)).FirstOrDefault();
      this.SelectedElement = keyValuePair.Value;
    }

    private void InstantiateElement(RectTransform element)
    {
      // Every Text, TextMeshProUGUI and Image on the element or below it gets a SoftMaskScript
      // that uses _viewport as its area and _softMaskSprite as its alpha mask.
      List<RectTransform> collection = element.GetComponentsInChildren<Text>().ToList().ConvertAll<RectTransform>(x => x.gameObject.GetComponent<RectTransform>());
      List<RectTransform> list1 = new List<RectTransform>();
      list1.AddRange(collection);
      List<RectTransform> list2 = element.GetComponentsInChildren<TextMeshProUGUI>().ToList().ConvertAll<RectTransform>(x => x.gameObject.GetComponent<RectTransform>());
      list1.AddRange(list2);
      List<RectTransform> list3 = element.GetComponentsInChildren<Image>().ToList().ConvertAll<RectTransform>(x => x.gameObject.GetComponent<RectTransform>());
      list1.AddRange(list3);
      foreach (RectTransform rectTransform in list1)
      {
        rectTransform.gameObject.AddComponent<SoftMaskScript>();
        rectTransform.gameObject.GetComponent<SoftMaskScript>().MaskArea = this._viewport;
        rectTransform.gameObject.GetComponent<SoftMaskScript>().AlphaMask = this._softMaskSprite;
      }
      // The element is parented under Content at unit scale, then shifted left by half its own
      // width. For example, a 200-wide element ends at anchored x -100.
      element.transform.SetParent(this.Content.transform);
      element.localScale = Vector3.one;
      element.anchoredPosition = Vector2.zero;
      element.anchoredPosition = new Vector2(element.anchoredPosition.x - element.GetWidth() / 2f, element.anchoredPosition.y);
    }
  }
}
