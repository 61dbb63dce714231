/*
 * Exposes the current dialog's NPC sprite, flip flag, message key and buttons to a view, and tells
 * the view to redraw or close. Dialog data arrives from SetViewOptions or from the DialogEngine
 * ShowDialog event; either one replaces the stored data and raises Redraw. Engine events are
 * subscribed after injection and removed before the view closes, so the engine keeps no handler of
 * a closed view.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Services;
using Services.Dialogs;
using Ui.Base;
using UnityEngine;
using Zenject;

namespace Ui.Dialogs
{
  public class DialogViewModel : AViewModel
  {
    [Inject]
    private ImageManager _imageManager;
    [Inject]
    private DialogEngine _dialogEngine;
    private DialogData _dialogData;

    public event Action Redraw;

    public event Action Close;

    /// <summary>
    /// Every property reads _dialogData on access, so reading one before SetViewOptions or a
    /// ShowDialog has supplied data throws a NullReferenceException.
    /// </summary>
    public Sprite NpcSprite
    {
      get
      {
        return this._imageManager.GetSprite(ImageManager.SpriteType.NpcImages, this._dialogData.Icon);
      }
    }

    public bool IsNpcImageFlipped
    {
      get
      {
        return this._dialogData.IconFlip;
      }
    }

    public string MessageTextKey
    {
      get
      {
        return this._dialogData.Description;
      }
    }

    public List<DialogButtonData> Buttons
    {
      get
      {
        return this._dialogData.Buttons;
      }
    }

    public void SetViewOptions(DialogViewOptions viewOptions)
    {
      this._dialogData = viewOptions.DialogData;
      Action action = this.Redraw;
      if (action == null)
        return;
      action();
    }

    protected override void OnPostInject()
    {
      this._dialogEngine.ShowDialog += new Action<DialogData>(this.DialogEngineOnShowDialog);
      this._dialogEngine.Close += new Action(this.DialogEngineOnClose);
    }

    private void DialogEngineOnClose()
    {
      Action action = this.Close;
      if (action == null)
        return;
      action();
    }

    private void DialogEngineOnShowDialog(DialogData dialogData)
    {
      this._dialogData = dialogData;
      Action action = this.Redraw;
      if (action == null)
        return;
      action();
    }

    protected override void OnBeforeViewClosed()
    {
      // Removing a freshly created delegate works because delegate equality compares target and
      // method, not instance.
      this._dialogEngine.ShowDialog -= new Action<DialogData>(this.DialogEngineOnShowDialog);
      this._dialogEngine.Close -= new Action(this.DialogEngineOnClose);
    }
  }
}
