using System;
using System.Collections.Generic;
using System.Windows.Input;
using Solmera.Dalnoren.GARTAREX.Converters;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.GARTAREX
{
  /// <summary>
  ///   ViewModel to the guided setup mounting type page.
  /// </summary>
  public class GsMountingTypeViewModel : WizardPageBase
  {
    /// <summary>
    /// Pipe-diameter label chosen for pipe or chamber mounting, reapplied by Translate after the
    /// base translation. It stays set when another mounting type is chosen later, and it is null
    /// until pipe or chamber has been selected once.
    /// </summary>
    private string innerDiameterLabelRef;

    /// <summary>
    ///   Initializes a new instance of the GsMountingTypeViewModel class.
    /// </summary>
    /// <param name="uipTools">Device UipTools.</param>
    /// <param name="parentPage">Parent page.</param>
    /// <param name="isOptional">True if the page is optional.</param>
    public GsMountingTypeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
      : base(uipTools, parentPage, isOptional)
    {
      this.Label.Reference = "STR_MountingType";

      // Add parameters.
      this.Parameters.AddParameter("PM_Tank-ReferenceHeight");
      this.Parameters.AddParameter("PM_Tank-TankShapeHeight");
      this.Parameters.AddParameter("PM_Tank-TankShapeWidth");
      this.Parameters.AddParameter("PM_Tank-BottomOffset");
      this.Parameters.AddParameter("PM_Tank-TopShapeHeight");
      this.Parameters.AddParameter("PM_Tank-BottomShapeHeight");
      this.Parameters.AddParameter("PM_Tank-EndShapeLength");
      this.Parameters.AddParameter("PM_Tank-TankShape");
      this.Parameters.AddParameter("PM_Tank-TankBottomShape");
      this.Parameters.AddParameter("PM_Tank-TankTopShape");
      this.Parameters.AddParameter("PM_Tank-TankEndShape");
      this.Parameters.AddParameter("PM_Tank-MountingType");
      this.Parameters.AddParameter("PM_Tank-ProductType");
      this.Parameters.AddParameter("PM_Tank-AntennaType");
      this.Parameters.AddParameter("PM_Tank-AntennaExtensionLength");
      this.Parameters.AddParameter("PM_Tank-PipeDiameter");

      // Create buttons group.
      List<SelectableButtonEntry> buttonsList = new List<SelectableButtonEntry>();
      string buttonIcon = ResourceManager.FindString("IMG_IconMountingTypeNozzle");
      // The integer on each entry is the value Select matches and ExecuteSelectButton writes to
      // PM_Tank-MountingType: 0 nozzle, 1 pipe, 2 chamber, 3 bracket.
      buttonsList.Add(new SelectableButtonEntry("STR_Nozzle", 0, buttonIcon));
      // Pipe and chamber share this list, so both entries carry the pipe-diameter parameter as a
      // dependency. Nozzle and bracket have none.
      List<IParameterViewModel> pipeDiameterParameterDependency = new List<IParameterViewModel>
                                                                          {
                                                                            this.Parameters["PM_Tank-PipeDiameter"]
                                                                          };
      buttonIcon = ResourceManager.FindString("IMG_IconMountingTypeStillPipe");
      buttonsList.Add(new SelectableButtonEntry("STR_Pipe", 1, buttonIcon, pipeDiameterParameterDependency));
      buttonIcon = ResourceManager.FindString("IMG_IconMountingTypeChamber");
      buttonsList.Add(new SelectableButtonEntry("STR_Chamber", 2, buttonIcon, pipeDiameterParameterDependency));
      buttonIcon = ResourceManager.FindString("IMG_IconMountingTypeBracket");
      buttonsList.Add(new SelectableButtonEntry("STR_Bracket", 3, buttonIcon));

      this.Buttons = new SelectableButtonsGroup(buttonsList);

      this.SelectButton = new RelayCommand<int>(pressedValue => this.ExecuteSelectButton(pressedValue));
    }

    /// <summary>
    ///   Gets the name of the page.
    /// </summary>
    public override string Name
    {
      get
      {
        return "MountingType";
      }
    }

    /// <summary>
    ///   Gets the buttons list.
    /// </summary>
    public SelectableButtonsGroup Buttons { get; private set; }

    /// <summary>
    ///   Gets the command to press select button.
    /// </summary>
    public ICommand SelectButton { get; private set; }

    /// <summary>
    ///   Implementation of the Page abstract method to translate the items.
    /// </summary>
    public override void Translate()
    {
      // Translate buttons.
      this.Buttons.Translate();
      base.Translate();

      // Runs after base.Translate, so the mounting-specific label reference is the one left in
      // place.
      if (!string.IsNullOrEmpty(this.innerDiameterLabelRef))
      {
        this.Parameters["PM_Tank-PipeDiameter"].Label.Reference = this.innerDiameterLabelRef;
      }
    }

    /// <summary>
    ///   Loads the values for the view.
    /// </summary>
    public override void Load()
    { 
      base.Load();

      TankMountingTypeConverter conv = new TankMountingTypeConverter();
      // The converter turns the display value into a button index. The cast unboxes, so it must
      // return a boxed int. Load only selects the button; it neither writes the parameter back nor
      // changes the diameter label.
      this.Buttons.Select((int)conv.Convert(this.Parameters["PM_Tank-MountingType"].DisplayValue, null, null, null));
    }

    /// <summary>
    ///   Refresh the view values after new data has been read.
    /// </summary>
    protected override void RefreshValuesCallback()
    {
      this.RefreshButtonSelection();
      base.RefreshValuesCallback();
    }

    /// <summary>
    ///   Refresh the view values after new data has been read when the
    ///   reading is forced due to InvalidOperationException.
    /// </summary>
    protected override void ForceRefreshValuesCallback()
    {
      this.RefreshButtonSelection();
      base.ForceRefreshValuesCallback();
    }

    /// <summary>
    ///   Refreshes the value selected in buttons.
    /// </summary>
    private void RefreshButtonSelection()
    {      
      TankMountingTypeConverter conv = new TankMountingTypeConverter();
      // Unlike Load, this goes through ExecuteSelectButton, so the read value is written back to
      // the parameter and the diameter label follows it.
      this.ExecuteSelectButton((int)conv.Convert(this.Parameters["PM_Tank-MountingType"].DisplayValue, null, null, null));
    }

    /// <summary>
    ///   Executes the select button command action.
    /// </summary>
    /// <param name="value">Selected value.</param>
    private void ExecuteSelectButton(int value)
    {
      this.Buttons.Select(value);
      // Stores the index as text. For example, pressing the chamber button sets the display value
      // to "2".
      this.Parameters["PM_Tank-MountingType"].DisplayValue = value.ToString();

      // Only pipe (1) and chamber (2) change the label. Any other value keeps the previous label
      // and the stored reference.
      if (value == 1)
      {
        this.innerDiameterLabelRef = "STR_PipeInnerDiameter";
        this.Parameters["PM_Tank-PipeDiameter"].Label.Reference = this.innerDiameterLabelRef;
      }
      else if (value == 2)
      {
        this.innerDiameterLabelRef = "STR_ChamberInnerDiameter";
        this.Parameters["PM_Tank-PipeDiameter"].Label.Reference = this.innerDiameterLabelRef;
      }
    }
  }
}
