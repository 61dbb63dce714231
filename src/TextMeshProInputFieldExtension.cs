/*
 * Coroutine: after the frame ends, moves the field's target graphic first among its siblings,
 * drawing it behind them.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public static class TextMeshProInputFieldExtension
{
    public static IEnumerator CarriageCorrection(this TMP_InputField textMeshProInputField)
    {
        yield return new WaitForEndOfFrame();
        textMeshProInputField.targetGraphic.gameObject.transform.SetAsFirstSibling();
    }
}
