/*
 * A view exposing its GameObject, Close, and a Closed event carrying an IView.
 */
using System;
using UnityEngine;

namespace Ui.Base
{
  public interface IView
  {
    event Action<IView> Closed;
    GameObject gameObject { get; }
    void Close();
  }
}
