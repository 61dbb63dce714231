/*
 * After the frame ends, moves the field's target graphic first among its siblings.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class InputFieldExtension
{
    public static IEnumerator CarriageCorrection(this InputField inputField)
    {
        yield return new WaitForEndOfFrame();
        inputField.targetGraphic.gameObject.transform.SetAsFirstSibling();
    }
}
