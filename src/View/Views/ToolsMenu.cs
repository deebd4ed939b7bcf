/*
 * Drives the three-tab tools menu, whose tabs change meaning with the session's lock mode: Build
 * becomes Summon and Decorate becomes Roll, while Adjust stays. The selected tab lives in the
 * shared ToolsMenuViewModel. Clicks, F1–F3 and Ctrl/Cmd+Tab write to it, and its Changed event
 * queues a refresh of the toggles and visible panels. Work on the panels goes through ActionQueue,
 * which Update drains one action per frame, and IsBusy reports whether any is pending. Static
 * members use the instance stored by the constructor.
 */
using MarkLight;
using MarkLight.Views.UI;
using Model.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace View.Views
{
  public class ToolsMenu : UIView
  {
    public Region MenuRegion;
    public Region LoadingRegion;
    public BuildMenu BuildTab;
    public DecorateMenu DecorateTab;
    public AdjustMenu AdjustTab;
    public RollMenu RollTab;
    public SummonMenu SummonTab;
    public Button BuildTabButton;
    public Button DecorateTabButton;
    public Button AdjustTabButton;
    private static ToolsMenu instance;
    private ToolsMenuViewModel _toolsMenuViewModel;
    public _string LabelBuild = new _string();
    public _string LabelDecorate = new _string();
    public _string LabelAdjust = new _string();
    public _Color PlayModeTint = new _Color();
    public Color PlayModeColour = ColorHelper.GetCachedColorOrGray("#FFDDBB");
    /// <summary>
    /// Actions run in the order they were added, one per Update call.
    /// </summary>
    private List<System.Action> ActionQueue = new List<System.Action>();
    private bool firstUpdate = true;

    public static bool IsBusy
    {
      get
      {
        return instance.ActionQueue.Any();
      }
    }

    public static bool SummonMenuLoaded { get; private set; }

    public ToolsMenu()
    {
      ToolsMenu.instance = this;
    }

    public override void Initialize()
    {
      base.Initialize();
      // Lock mode and language changes relabel the tabs; a lock mode change also retints the
      // buttons and reselects the panels.
      AppBootstrap.Session.IsLocked.ValueSet += this.PlayModeChanged;
      MapSettingsController.LanguageSetting.ValueSet += this.LanguageSet;
      this._toolsMenuViewModel = ViewModelMaster.ToolsMenuViewModel;
      this._toolsMenuViewModel.Changed += this.SelectedMenuChanged;
      this.PlayModeTint.Value = Color.white;
      this.UpdateLabels();
    }

    private void PlayModeChanged(object sender, EventArgs e)
    {
      this.PlayModeTint.Value = AppBootstrap.Session.IsLocked.Value ? this.PlayModeColour : Color.white;
      // The Summon panel's bindings are set up the first time lock mode changes, not at start.
      if (!ToolsMenu.SummonMenuLoaded)
        ToolsMenu.LoadSummonMenu();
      this.UpdateLabels();
      this.UpdateActiveMenu();
    }

    private void LanguageSet(object sender, EventArgs e)
    {
      this.UpdateLabels();
    }

    private void UpdateLabels()
    {
      this.SetValue(() => this.LabelBuild, AppBootstrap.Session.IsLocked.Value ? LanguageCatalog.Translate("Summon") : LanguageCatalog.Translate("Build"));
      this.SetValue(() => this.LabelDecorate, AppBootstrap.Session.IsLocked.Value ? LanguageCatalog.Translate("Roll") : LanguageCatalog.Translate("Decorate"));
      this.SetValue(() => this.LabelAdjust, LanguageCatalog.Translate("Adjust"));
    }

    public void Update()
    {
      // The panels are first shown only after a username has been validated, and this happens only
      // once.
      if (this.firstUpdate && LogIn.ValidatedUsername != null)
      {
        this.firstUpdate = false;
        this.UpdateActiveMenu();
      }
      if (this.ActionQueue.Any())
      {
        // The action runs before it is removed, so an action that queues more only lengthens the
        // list, and the new ones run on later frames.
        this.ActionQueue[0]();
        this.ActionQueue.RemoveAt(0);
      }
      // Only one function key is handled per frame, with F1 checked first.
      if (Input.GetKeyUp(KeyCode.F1))
        this.BuildClicked();
      else if (Input.GetKeyUp(KeyCode.F2))
        this.DecorateClicked();
      else if (Input.GetKeyUp(KeyCode.F3))
        this.AdjustClicked();
      if (Input.GetKeyUp(KeyCode.Tab) && ModifierKeyInput.IsCtrlOrCommandHeld())
      {
        // Only the left Shift key reverses the order.
        if (Input.GetKey(KeyCode.LeftShift))
          this.TabToPrevious();
        else
          this.TabToNext();
      }
      this.FixBackgroundColours();
    }

    private void FixBackgroundColours()
    {
      // Writes only when the colour differs, so the play mode tint is reapplied on each frame if
      // anything else changed a button.
      if (this.BuildTabButton.BackgroundColor.Value != this.PlayModeTint.Value)
        this.BuildTabButton.BackgroundColor.Value = this.PlayModeTint.Value;
      if (this.DecorateTabButton.BackgroundColor.Value != this.PlayModeTint.Value)
        this.DecorateTabButton.BackgroundColor.Value = this.PlayModeTint.Value;
      if (!(this.AdjustTabButton.BackgroundColor.Value != this.PlayModeTint.Value))
        return;
      this.AdjustTabButton.BackgroundColor.Value = this.PlayModeTint.Value;
    }

    private void TabToNext()
    {
      // Cycles Build/Summon, Decorate/Roll, Adjust and back; any other value leaves the selection
      // unchanged.
      switch (this._toolsMenuViewModel.SelectedSubMenu)
      {
        case ToolsSubMenu.BuildOrSummon:
          this._toolsMenuViewModel.SelectedSubMenu = ToolsSubMenu.DecorateOrRoll;
          break;
        case ToolsSubMenu.DecorateOrRoll:
          this._toolsMenuViewModel.SelectedSubMenu = ToolsSubMenu.Adjust;
          break;
        case ToolsSubMenu.Adjust:
          this._toolsMenuViewModel.SelectedSubMenu = ToolsSubMenu.BuildOrSummon;
          break;
      }
    }

    private void TabToPrevious()
    {
      switch (this._toolsMenuViewModel.SelectedSubMenu)
      {
        case ToolsSubMenu.BuildOrSummon:
          this._toolsMenuViewModel.SelectedSubMenu = ToolsSubMenu.Adjust;
          break;
        case ToolsSubMenu.DecorateOrRoll:
          this._toolsMenuViewModel.SelectedSubMenu = ToolsSubMenu.BuildOrSummon;
          break;
        case ToolsSubMenu.Adjust:
          this._toolsMenuViewModel.SelectedSubMenu = ToolsSubMenu.DecorateOrRoll;
          break;
      }
    }

    public void BuildClicked()
    {
      this._toolsMenuViewModel.SelectedSubMenu = ToolsSubMenu.BuildOrSummon;
    }

    public void DecorateClicked()
    {
      this._toolsMenuViewModel.SelectedSubMenu = ToolsSubMenu.DecorateOrRoll;
    }

    public void AdjustClicked()
    {
      this._toolsMenuViewModel.SelectedSubMenu = ToolsSubMenu.Adjust;
    }

    public void BuildMouseEnter()
    {
      if (AppBootstrap.Session.IsLocked)
        ToolTip.ShowToolTip("Summon creatures and characters", "Shortcut: F1", this);
      else
        ToolTip.ShowToolTip(LanguageCatalog.Translate("BuildYourDungeon"), LanguageCatalog.Translate("BuildYourDungeonTip"), this);
    }

    public void DecorateMouseEnter()
    {
      if (AppBootstrap.Session.IsLocked)
        ToolTip.ShowToolTip("Roll dice and play your game", "Shortcut: F2", this);
      else
        ToolTip.ShowToolTip(LanguageCatalog.Translate("DecorateYourDungeon"), LanguageCatalog.Translate("DecorateYourDungeonTip"), this);
    }

    public void AdjustMouseEnter()
    {
      if (AppBootstrap.Session.IsLocked)
        ToolTip.ShowToolTip("Move your creatures and characters", "Shortcut: F3", this);
      else
        ToolTip.ShowToolTip(LanguageCatalog.Translate("AdjustYourDungeon"), LanguageCatalog.Translate("AdjustYourDungeonTip"), this);
    }

    public void ResetToolTip()
    {
      ToolTip.RemoveToolTip(this);
    }

    private void SelectedMenuChanged(object sender, EventArgs e)
    {
      this.UpdateActiveMenu();
    }

    public static void SetActiveTab(ToolsSubMenu subMenu)
    {
      // The change is put off to a later frame through the queue rather than applied now.
      ToolsMenu.instance.ActionQueue.Add(() => ToolsMenu.instance._toolsMenuViewModel.SelectedSubMenu = subMenu);
    }

    private void UpdateActiveMenu()
    {
      ToolsMenu.instance.ActionQueue.Add(() =>
      {
        this.BuildTabButton.ToggleValue.Value = this._toolsMenuViewModel.SelectedSubMenu == ToolsSubMenu.BuildOrSummon;
        this.DecorateTabButton.ToggleValue.Value = this._toolsMenuViewModel.SelectedSubMenu == ToolsSubMenu.DecorateOrRoll;
        this.AdjustTabButton.ToggleValue.Value = this._toolsMenuViewModel.SelectedSubMenu == ToolsSubMenu.Adjust;
        // In lock mode the Summon and Roll panels take the places of Build and Decorate, while the
        // Adjust panel shows in both modes.
        this.BuildTab.IsActive.Value = !AppBootstrap.Session.IsLocked && this._toolsMenuViewModel.SelectedSubMenu == ToolsSubMenu.BuildOrSummon;
        this.DecorateTab.IsActive.Value = !AppBootstrap.Session.IsLocked && this._toolsMenuViewModel.SelectedSubMenu == ToolsSubMenu.DecorateOrRoll;
        this.AdjustTab.IsActive.Value = this._toolsMenuViewModel.SelectedSubMenu == ToolsSubMenu.Adjust;
        this.SummonTab.IsActive.Value = AppBootstrap.Session.IsLocked && this._toolsMenuViewModel.SelectedSubMenu == ToolsSubMenu.BuildOrSummon;
        this.RollTab.IsActive.Value = AppBootstrap.Session.IsLocked && this._toolsMenuViewModel.SelectedSubMenu == ToolsSubMenu.DecorateOrRoll;
      });
    }

    public static void LoadBuildMenu()
    {
      // The empty action only takes a queue slot, so IsBusy stays true until Update removes it,
      // while the bindings below are initialized and propagated at once.
      ToolsMenu.instance.ActionQueue.Add(() => { });
      ToolsMenu.instance.BuildTab.InitializeBindings();
      ToolsMenu.instance.BuildTab.PropagateBindings();
    }

    public static void LoadDecorateMenu()
    {
      ToolsMenu.instance.ActionQueue.Add(() => { });
      ToolsMenu.instance.DecorateTab.InitializeBindings();
      ToolsMenu.instance.DecorateTab.PropagateBindings();
    }

    public static void LoadSummonMenu()
    {
      ToolsMenu.instance.ActionQueue.Add(() => { });
      ToolsMenu.instance.SummonTab.InitializeBindings();
      ToolsMenu.instance.SummonTab.PropagateBindings();
      ToolsMenu.SummonMenuLoaded = true;
    }
  }
}
