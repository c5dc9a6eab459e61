/*
 * Wizard page with a yes/no choice. Choosing yes makes the base class write block mode 128 to the
 * transducer blocks. The page is valid only when block-mode write protection is on and neither
 * software nor hardware write protection is set. Going back to the previous page is not allowed.
 */
using System.Collections.Generic;

using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.GARTAREX
{
  public class GsDeviceModeDisableViewModel : GsDeviceModeViewModel
  {
    public GsDeviceModeDisableViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
      : base(uipTools, parentPage, isOptional)
    {
      // ChangeDeviceMode writes this to MTB and RTB, while RB always receives 8, so a successful
      // change reads back 8, 128, 128.
      TargetBlockMode = 128;

      // The base SelectButtonExecute treats value 1 as "keep the current mode"; any other value,
      // here 0, leads to the write on apply.
      List<SelectableButtonEntry> buttons = new List<SelectableButtonEntry>
                                            {
                                              new SelectableButtonEntry ( "STR_DeviceModeDisableYes", 0 ),
                                              new SelectableButtonEntry ( "STR_DeviceModeDisableNo",  1 )
                                            };
      buttons [ 0 ].Size = new System.Windows.Size ( 32, 32 );
      buttons [ 1 ].Size = new System.Windows.Size ( 32, 32 );

      Buttons = new SelectableButtonsGroup ( buttons );
    }

    public override string Name
    {
      get
      {
        return "DeviceModeDisable";
      }
    }

    public override bool CanMoveToPreviousPage()
    {
      return false;
    }


    protected override bool CheckValidity()
    {
      R5408DeviceOptions options = UipTools.Device.Options as R5408DeviceOptions;

      // Options must be an R5408DeviceOptions; the as-cast gives null for any other type. The page
      // applies only while block mode is write-protected and no software or hardware protection is
      // active.
      return ( options.IsWriteProtectedFieldbusBlockMode && ( !options.IsWriteProtectedFieldbusSoftware && !options.IsWriteProtectedFieldbusHardware ) );
    }
  }
}
