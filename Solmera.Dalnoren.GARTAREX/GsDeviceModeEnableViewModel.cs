/*
 * Wizard page with a yes/no choice. Choosing yes makes the base class return the transducer blocks
 * to mode 8. The page is valid only when block-mode, software and hardware write protection are
 * all off.
 */
using System.Collections.Generic;

using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.GARTAREX
{
  public class GsDeviceModeEnableViewModel : GsDeviceModeViewModel
  {
    public GsDeviceModeEnableViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
      : base(uipTools, parentPage, isOptional)
    {
      // This matches the RB mode that ChangeDeviceMode always writes, so a successful change reads
      // 8 back from all three blocks.
      TargetBlockMode = 8;
      List<SelectableButtonEntry> buttons = new List<SelectableButtonEntry>
                                            {
                                              new SelectableButtonEntry ( "STR_DeviceModeEnableYes", 0 ),
                                              new SelectableButtonEntry ( "STR_DeviceModeEnableNo",  1 )
                                            };

      // The sizes are set on the list entries before the list is wrapped in the button group.
      buttons [ 0 ].Size = new System.Windows.Size ( 32, 32 );
      buttons [ 1 ].Size = new System.Windows.Size ( 32, 32 );

      Buttons = new SelectableButtonsGroup ( buttons );
    }

    public override string Name
    {
      get
      {
        return "DeviceModeEnable";
      }
    }
    

    protected override bool CheckValidity()
    {
      R5408DeviceOptions options = UipTools.Device.Options as R5408DeviceOptions;

      // This is the disable page's check with the block-mode flag inverted; the software and
      // hardware flags must still both be clear.
      return ( !options.IsWriteProtectedFieldbusBlockMode && ( !options.IsWriteProtectedFieldbusSoftware && !options.IsWriteProtectedFieldbusHardware ) );
    }
  }
}
