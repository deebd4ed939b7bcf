/*
 * Shows one shared tooltip beside the mouse after a short delay. ShowToolTip fills the header and
 * text and starts a static timer, and the timer's Elapsed handler makes the view visible. Update
 * then keeps the tooltip beside the cursor and sizes its frame to the text. Initialize must run
 * before any static call, because those calls go through the stored instance.
 */
using MarkLight;
using MarkLight.Views.UI;
using System;
using UnityEngine;

namespace View.Views
{
  public class ToolTip : UIView
  {
    private static readonly CountdownTimer _showToolTipTimer = CountdownTimer.CreateLinked();
    private static ToolTip _instance;
    private static object _lastSender;
    public Frame TextFrame;
    public Group TextGroup;
    public _string Header;
    public _bool ShowHeader;
    public _string Text;
    public _bool ShowText;
    public _Color MapColor = new _Color();

    public static void ShowToolTip(string tooltipHeader, string tooltipText, object sender)
    {
      ToolTip.ShowToolTip(tooltipHeader, tooltipText, sender, false);
    }

    public static void ShowToolTip(string tooltipHeader, string tooltipText, object sender, bool showImmediately)
    {
      ToolTip._lastSender = sender;
      ToolTip._instance.Header.Value = tooltipHeader;
      ToolTip._instance.ShowHeader.Value = !string.IsNullOrEmpty(tooltipHeader);
      ToolTip._instance.Text.Value = tooltipText;
      ToolTip._instance.ShowText.Value = !string.IsNullOrEmpty(tooltipText);
      TimeSpan delay = showImmediately ? TimeSpan.FromSeconds(0.0) : TimeSpan.FromSeconds(0.5);
      ToolTip._showToolTipTimer.StartIn(delay);
    }

    public static void RemoveToolTip(object sender)
    {
      // Only the element that last asked for the tooltip can hide it, so a late remove from an
      // earlier element does not hide a newer tip.
      if (sender != ToolTip._lastSender)
        return;
      ToolTip._instance.Alpha.Value = 0.0f;
      ToolTip._showToolTipTimer.Suspend();
    }

    public override void Initialize()
    {
      ToolTip._instance = this;
      this.MapColor.Value = AppBootstrap.Session.MapColor.Value;
      ToolTip._showToolTipTimer.Elapsed += this.ShowToolTip;
      base.Initialize();
    }

    private void ShowToolTip(object sender, EventArgs e)
    {
      // Places the tip at the cursor before making it visible.
      this.MapColor.Value = AppBootstrap.Session.MapColor;
      this.UpdateMargin();
      ToolTip._instance.Alpha.Value = 1f;
    }

    private void Update()
    {
      if (this.Alpha == 1.0)
        this.UpdateMargin();
      // The frame follows the text group's size on every frame, whether the tip is shown or not.
      ToolTip._instance.TextFrame.Height.Value = ToolTip._instance.TextGroup.Height.Value;
      ToolTip._instance.TextFrame.Width.Value = ToolTip._instance.TextGroup.Width.Value;
    }

    private void UpdateMargin()
    {
      // Sits 15 units right of and 20 below the cursor, clamped 20 units from the right and bottom
      // edges. Mouse y is flipped because Input counts from the bottom. Example: width 1920, scale
      // 1, frame 300, mouse x 1800 gives min(1600, 1815) = 1600.
      float left = Mathf.Min(Screen.width / DpiScaling.ScaleFactor - this.TextFrame.ActualWidth - 20f, Input.mousePosition.x / DpiScaling.ScaleFactor + 15f);
      float top = Mathf.Min(Screen.height / DpiScaling.ScaleFactor - this.TextFrame.ActualHeight - 20f, (Screen.height - Input.mousePosition.y) / DpiScaling.ScaleFactor + 20f);
      this.Margin.Value = new ElementMargin(left, top, 0.0f, 0.0f);
    }

    public ToolTip()
    {
    }
  }
}
