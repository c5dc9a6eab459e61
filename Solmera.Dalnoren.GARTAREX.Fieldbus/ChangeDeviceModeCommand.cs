/*
 * Switches the two transducer blocks (MTB and RTB) of a fieldbus device together between Auto and
 * Oos, keeping the RB in Auto, after a yes/no confirmation. The relay command shows progress and
 * queues ChangeDeviceModeSync on a thread-pool thread. That method checks write protection, reads
 * all target and actual modes, validates them, asks the user, writes the three targets, and polls
 * the actual modes for up to about 15 seconds. Every failure ends with progress hidden and an
 * error or warning dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.Fieldbus;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    public class ChangeDeviceModeCommand : UiCommand
    {
        public ChangeDeviceModeCommand()
        {
            // The string command parameter is not used by the handler.
            this.Command = new RelayCommand<string>( this.ChangeDeviceModeCommandExecute );
        }

        private void ChangeDeviceModeCommandExecute( string str )
        {
            this.UipTools.Dialog.Progress.Show();

            // The blocking reads, sleeps and modal dialogs run on the worker thread, not on the
            // caller's.
            ThreadPool.QueueUserWorkItem( (obj) =>
            {
                this.ChangeDeviceModeSync();
            } );
        }

        private void ChangeDeviceModeSync()
        {
            string title;
            string message;
            string details;

            // Hardware or fieldbus-software write protection stops the change before any device
            // access. The cast requires the options object to be R5408DeviceOptions.
            if( this.UipTools.Device.Options.IsWriteProtectedHardware || ((R5408DeviceOptions)this.UipTools.Device.Options).IsWriteProtectedFieldbusSoftware )
            {
                title = ResourceManager.FindString( "STR_CantChangeDeviceMode" );
                message = ResourceManager.FindString( "STR_DisableWriteProtectionTryAgainMsg" );
                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal( title, message, string.Empty, MessageButtonPreset.Ok, MessageIcon.Warning );
                return;
            }

            this.UipTools.Dialog.Progress.Show();

            // Targets and actuals are both read in RB, MTB, RTB order, and the index checks below
            // rely on it.
            List<ReadResult> targetModeReadResults = this.UipTools.Device.ReadParameters( new List<string>()
            {
                "RB.MODE_BLK.TARGET",
                "MTB.MODE_BLK.TARGET",
                "RTB.MODE_BLK.TARGET"
            }, QueuePriority.High );

            List<ReadResult> actualModeReadResults = this.UipTools.Device.ReadParameters( new List<string>()
            {
                "RB.MODE_BLK.ACTUAL",
                "MTB.MODE_BLK.ACTUAL",
                "RTB.MODE_BLK.ACTUAL"
            }, QueuePriority.High );

            // Any one of the six reads failing aborts with a connection error before values are
            // cast.
            if( targetModeReadResults[0].Status != ReadStatus.Ok ||
                targetModeReadResults[1].Status != ReadStatus.Ok ||
                targetModeReadResults[2].Status != ReadStatus.Ok ||
                actualModeReadResults[0].Status != ReadStatus.Ok ||
                actualModeReadResults[1].Status != ReadStatus.Ok ||
                actualModeReadResults[2].Status != ReadStatus.Ok )
            {
                title = ResourceManager.FindString( "STR_ChangeDeviceModeFailedMsg" );
                message = ResourceManager.FindString( "STR_CheckConnectionAndTryAgainMsg" );
                details = ResourceManager.FindString( "STR_ErrorReadingBlockModeConfigurationMsg" );
                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal( title, message, details, MessageButtonPreset.Ok, MessageIcon.Error );
                return;
            }

            // Verify that the target and actual block modes are equal; they should be the same
            if( (BlockMode)targetModeReadResults[0].Value != (BlockMode)actualModeReadResults[0].Value
                || ((BlockMode)actualModeReadResults[0].Value == BlockMode.Auto
                    && ( (BlockMode)targetModeReadResults[1].Value != (BlockMode)actualModeReadResults[1].Value
                         || (BlockMode)targetModeReadResults[2].Value != (BlockMode)actualModeReadResults[2].Value ) ) )
            {
                // Reached when the RB target and actual differ, or when the RB actually runs in
                // Auto and either transducer block's target differs from its actual. Transducer
                // mismatches are allowed while the RB is not in Auto.
                title = ResourceManager.FindString( "STR_ChangeDeviceModeFailedMsg" );
                message = ResourceManager.FindString( "STR_CheckDeviceAndTryAgainMsg" );
                details = ResourceManager.FindString( "STR_BlockModeConfigurationInvalidMsg" );
                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal( title, message, details, MessageButtonPreset.Ok, MessageIcon.Error );
                return;
            }

            title = ResourceManager.FindString( "STR_ChangeDeviceMode" );

            BlockMode newBlockModeNotResource;

            // The change goes to Oos only when all three targets are Auto; any other mix goes to
            // Auto. For example, targets Auto, Auto, Oos give Auto for both transducer blocks.
            if( (BlockMode)targetModeReadResults[0].Value == BlockMode.Auto && (BlockMode)targetModeReadResults[1].Value == BlockMode.Auto && (BlockMode)targetModeReadResults[2].Value == BlockMode.Auto )
            {
                message = ResourceManager.FindString( "STR_ChangeDeviceModeToOOSWarningQuestion" );
                newBlockModeNotResource = BlockMode.Oos;
            }
            else
            {
                message = ResourceManager.FindString( "STR_ChangeDeviceModeToAutoWarningQuestion" );
                newBlockModeNotResource = BlockMode.Auto;
            }

            this.UipTools.Dialog.Progress.Hide();
            var result = this.UipTools.Dialog.Message.ShowModal( title, message, string.Empty, MessageButtonPreset.YesNo, MessageIcon.Question );

            if( result != MessageResult.Yes )
            {
                return;
            }

            this.UipTools.Dialog.Progress.Show( ResourceManager.FindString( "STR_ChangingDeviceMode" ) );

            // The RB target is written as Auto in both directions. The three results come back in
            // this order for the index checks below.
            var writeList = new List<WriteSpecifier>()
            {
                new WriteSpecifier( "RB.MODE_BLK.TARGET", BlockMode.Auto ),
                new WriteSpecifier( "MTB.MODE_BLK.TARGET", newBlockModeNotResource ),
                new WriteSpecifier( "RTB.MODE_BLK.TARGET", newBlockModeNotResource )                
            };
            List<WriteResult> writeResults = this.UipTools.Device.WriteParameters( writeList, QueuePriority.High );

            // Any one of the three writes failing aborts before polling.
            if( writeResults[0].Status != WriteStatus.Ok || writeResults[1].Status != WriteStatus.Ok  || writeResults[2].Status != WriteStatus.Ok )
            {
                title = ResourceManager.FindString( "STR_ChangeDeviceModeFailedMsg" );
                message = ResourceManager.FindString( "STR_CheckConnectionAndTryAgainMsg" );
                details = ResourceManager.FindString( "STR_ErrorWritingBlockModeConfigurationMsg" );
                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal( title, message, details, MessageButtonPreset.Ok, MessageIcon.Error );
                return;
            }

            // Up to 15 polls one second apart. The loop ends early once the RB actual is Auto and
            // both transducer actuals equal the new mode.
            int i = 0;
            do
            {
                i++;
                Thread.Sleep( 1000 );

                actualModeReadResults = this.UipTools.Device.ReadParameters( new List<string>()
                {
                    "RB.MODE_BLK.ACTUAL",
                    "MTB.MODE_BLK.ACTUAL",
                    "RTB.MODE_BLK.ACTUAL"
                }, QueuePriority.High );

                // A read failure during polling aborts instead of retrying.
                if( actualModeReadResults[0].Status != ReadStatus.Ok ||
                    actualModeReadResults[1].Status != ReadStatus.Ok ||
                    actualModeReadResults[2].Status != ReadStatus.Ok )
                {
                    title = ResourceManager.FindString( "STR_ChangeDeviceModeFailedMsg" );
                    message = ResourceManager.FindString( "STR_CheckConnectionAndTryAgainMsg" );
                    details = ResourceManager.FindString( "STR_ErrorReadingBlockModeConfigurationMsg" );
                    this.UipTools.Dialog.Progress.Hide();
                    this.UipTools.Dialog.Message.ShowModal( title, message, details, MessageButtonPreset.Ok, MessageIcon.Error );
                    return;
                }

                if( (BlockMode)actualModeReadResults[0].Value == BlockMode.Auto && (BlockMode)actualModeReadResults[1].Value == newBlockModeNotResource && (BlockMode)actualModeReadResults[2].Value == newBlockModeNotResource )
                {
                    break;
                }
            }
            while( i < 15 );

            // Asynchronous refresh of the write-protect status with no callbacks, started whether
            // or not the final check passes.
            this.UipTools.Device.BeginReadParameters( new List<string>() { "Status-WriteProtectStatus" }, QueuePriority.High, null, null );

            // The last poll decides the outcome; a mismatch still present after all attempts is
            // reported as an invalid block mode configuration.
            if( (BlockMode)actualModeReadResults[0].Value != BlockMode.Auto || (BlockMode)actualModeReadResults[1].Value != newBlockModeNotResource || (BlockMode)actualModeReadResults[2].Value != newBlockModeNotResource )
            {
                this.UipTools.Dialog.Progress.Hide();
                title = ResourceManager.FindString( "STR_ChangeDeviceModeFailedMsg" );
                message = ResourceManager.FindString( "STR_CheckDeviceAndTryAgainMsg" );
                details = ResourceManager.FindString( "STR_BlockModeConfigurationInvalidMsg" );
                this.UipTools.Dialog.Message.ShowModal( title, message, details, MessageButtonPreset.Ok, MessageIcon.Error );
                return;
            }

            // Reached only when the RB and both transducer actual modes matched.
            this.UipTools.Dialog.Progress.UpdateText( string.Empty );
            this.UipTools.Dialog.Progress.Hide( true, 2000 );
        }
    }
}
