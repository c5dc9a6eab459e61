/*
 * Changes the mode of one function block (RB, MTB or RTB, chosen by index) on a fieldbus device,
 * after a yes/no confirmation. The relay command shows a progress dialog and hands the work to a
 * thread-pool thread. There, ChangeBlockModeSync runs every device read, write, sleep and modal
 * dialog in sequence. It refuses when write protection is on, reads all three target and actual
 * modes, and checks that they are consistent. It then picks the new mode and decides whether the
 * RB target must be written too, writes, and polls the actual modes until they match or the retry
 * limit runs out. Each failure path hides progress, shows an error or warning dialog and returns.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Solmera.Dalnoren.Fieldbus;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    public class ChangeBlockModeCommand : UiCommand
    {
        /// <summary>
        /// Selects the block. The path switches map 0 to RB, 1 to MTB and any other value to RTB.
        /// The same value also indexes the three-element read result lists, so it must be 0, 1 or
        /// 2.
        /// </summary>
        private readonly int blockIndex;

        public ChangeBlockModeCommand( int blockIndex )
        {
            this.blockIndex = blockIndex;
            // The handler ignores the string argument that the relay command passes.
            this.Command = new RelayCommand<string>( this.ChangeBlockModeCommandExecute );
        }

        private void ChangeBlockModeCommandExecute( string str )
        {
            // Progress appears on the calling thread at once, and every exit path of the worker
            // hides it again.
            this.UipTools.Dialog.Progress.Show();

            // The synchronous sequence runs off the calling thread, because it blocks on device
            // reads, one-second sleeps and modal dialogs.
            ThreadPool.QueueUserWorkItem( (obj) =>
            {
                this.ChangeBlockModeSync( blockIndex );
            } );
        }

        /// <summary>
        /// Called with the field value; this parameter shadows the field of the same name.
        /// </summary>
        private void ChangeBlockModeSync( int blockIndex )
        {
            string title;
            string message;
            string details;

            // Checked before any device access: either hardware or fieldbus-software write
            // protection stops the change with a warning. The options object is cast to
            // R5408DeviceOptions, so any other options type would throw here.
            if( this.UipTools.Device.Options.IsWriteProtectedHardware || ((R5408DeviceOptions)this.UipTools.Device.Options).IsWriteProtectedFieldbusSoftware )
            {
                title = ResourceManager.FindString( "STR_CantChangeBlockMode" );
                message = ResourceManager.FindString( "STR_DisableWriteProtectionTryAgainMsg" );
                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal( title, message, string.Empty, MessageButtonPreset.Ok, MessageIcon.Warning );

                return;
            }

            BlockMode newBlockMode;
            int newBlockModeScale;

            this.UipTools.Dialog.Progress.Show();

            // Both lists are read in RB, MTB, RTB order, so positions 0 to 2 line up with
            // blockIndex in the target and actual results alike.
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

            // All six reads must succeed; a single failed status aborts with a connection error
            // before any value is cast.
            if( targetModeReadResults[0].Status != ReadStatus.Ok ||
                targetModeReadResults[1].Status != ReadStatus.Ok ||
                targetModeReadResults[2].Status != ReadStatus.Ok ||
                actualModeReadResults[0].Status != ReadStatus.Ok ||
                actualModeReadResults[1].Status != ReadStatus.Ok ||
                actualModeReadResults[2].Status != ReadStatus.Ok )
            {
                title = ResourceManager.FindString( "STR_ChangeBlockModeFailedMsg" );
                message = ResourceManager.FindString( "STR_CheckConnectionAndTryAgainMsg" );
                details = ResourceManager.FindString( "STR_ErrorReadingBlockModeConfigurationMsg" );
                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal( title, message, details, MessageButtonPreset.Ok, MessageIcon.Error );
                return;
            }

            // Verify that the target and actual block modes are equal -- unless changing the RB (i.e.
            // blockIndex == 0).
            if(
                (BlockMode)targetModeReadResults[0].Value != (BlockMode)actualModeReadResults[0].Value ||
                ( blockIndex != 0 &&
                  (BlockMode)targetModeReadResults[blockIndex].Value != (BlockMode)actualModeReadResults[blockIndex].Value &&
                  (BlockMode)actualModeReadResults[0].Value == BlockMode.Auto
                )
            )
            {
                // Reached when the RB target and actual differ. Also reached when the selected
                // transducer block's target and actual differ while the RB actually runs in Auto.
                // A transducer mismatch is tolerated while the RB is not in Auto.
                title = ResourceManager.FindString( "STR_ChangeBlockModeFailedMsg" );
                message = ResourceManager.FindString( "STR_CheckDeviceAndTryAgainMsg" );
                details = ResourceManager.FindString( "STR_BlockModeConfigurationInvalidMsg" );
                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal( title, message, details, MessageButtonPreset.Ok, MessageIcon.Error );
                return;
            }

            title = ResourceManager.FindString( "STR_ChangeBlockMode" );

            // A target of Auto means the block either is, or is waiting to be, in Auto. Actual Oos
            // here can only pass the check above for a transducer block, because the RB must have
            // its target equal to its actual.
            if( (BlockMode)targetModeReadResults[blockIndex].Value == BlockMode.Auto )
            {
                if( (BlockMode)actualModeReadResults[blockIndex].Value == BlockMode.Oos )
                {
                    message = ResourceManager.FindString( "STR_ChangeResBlockModeToAutoWarning1" ) +
                            "\n\n" + ResourceManager.FindString( "STR_ChangeResBlockModeToAutoWarning2" ) +
                            "\n\n" + ResourceManager.FindString( "STR_ChangeResBlockModeToAutoQuestion" );

                    newBlockMode = BlockMode.Auto;
                    // A scale above 1 means the RB target is also written to newBlockMode, and the
                    // RB actual is also polled afterwards.
                    newBlockModeScale = 2;
                }
                else
                {
                    // Target Auto with any other actual mode switches the selected block alone to
                    // Oos.
                    message = ResourceManager.FindString( "STR_ChangeBlockModeToOOSWarningQuestion" );
                    newBlockMode = BlockMode.Oos;
                    newBlockModeScale = 1;
                }
            }
            else
            {
                // Any non-Auto target switches to Auto. If a transducer block is selected while
                // the RB target is Oos, the RB target is written too. For example, MTB target Oos
                // with RB target Oos writes Auto to both MTB.MODE_BLK.TARGET and
                // RB.MODE_BLK.TARGET. For blockIndex 0 the scale stays 1 in every branch, so the
                // RB target is never listed twice.
                if( blockIndex != 0 && (BlockMode)targetModeReadResults[0].Value == BlockMode.Oos )
                {
                    message = ResourceManager.FindString( "STR_ChangeResBlockModeToAutoWarning1" ) +
                            "\n\n" + ResourceManager.FindString( "STR_ChangeResBlockModeToAutoWarning2" ) +
                            "\n\n" + ResourceManager.FindString( "STR_ChangeResBlockModeToAutoQuestion" );

                    newBlockModeScale = 2;
                }
                else
                {
                    message = ResourceManager.FindString( "STR_ChangeBlockModeToAutoWarningQuestion" );
                    newBlockModeScale = 1;
                }

                newBlockMode = BlockMode.Auto;
            }

            // Progress is hidden before the modal question; any answer other than Yes returns with
            // nothing written.
            this.UipTools.Dialog.Progress.Hide();
            var result = this.UipTools.Dialog.Message.ShowModal( title, message, string.Empty, MessageButtonPreset.YesNo, MessageIcon.Question );

            if( result != MessageResult.Yes )
            {
                return;
            }

            this.UipTools.Dialog.Progress.Show( ResourceManager.FindString( "STR_ChangingBlockMode" ) );

            var newTargetBlockModePath = "";
            // Index 0 maps to RB, 1 to MTB and every other value to RTB; the actual-mode switch
            // below uses the same mapping.
            switch( blockIndex )
            {
                case 0:
                    newTargetBlockModePath = "RB.MODE_BLK.TARGET";
                    break;

                case 1:
                    newTargetBlockModePath = "MTB.MODE_BLK.TARGET";
                    break;

                default:
                    newTargetBlockModePath = "RTB.MODE_BLK.TARGET";
                    break;
            }

            var newActualBlockModePath = "";
            switch( blockIndex )
            {
                case 0:
                    newActualBlockModePath = "RB.MODE_BLK.ACTUAL";
                    break;

                case 1:
                    newActualBlockModePath = "MTB.MODE_BLK.ACTUAL";
                    break;

                default:
                    newActualBlockModePath = "RTB.MODE_BLK.ACTUAL";
                    break;
            }

            // The selected block's target comes first and the optional RB target second, which is
            // the order in which writeResults[0] and [1] are checked.
            var writeList = new List<WriteSpecifier>()
            {
                new WriteSpecifier( newTargetBlockModePath, newBlockMode )
            };

            if( newBlockModeScale > 1 )
            {
                writeList.Add( new WriteSpecifier( "RB.MODE_BLK.TARGET", newBlockMode ) );
            }

            List<WriteResult> writeResults = this.UipTools.Device.WriteParameters( writeList, QueuePriority.High );

            // A failed write aborts before polling; with scale 1, only the first result is
            // inspected.
            if( writeResults[0].Status != WriteStatus.Ok || ( newBlockModeScale > 1 && writeResults[1].Status != WriteStatus.Ok ) )
            {
                title = ResourceManager.FindString( "STR_ChangeBlockModeFailedMsg" );
                message = ResourceManager.FindString( "STR_CheckConnectionAndTryAgainMsg" );
                details = ResourceManager.FindString( "STR_ErrorWritingBlockModeConfigurationMsg" );
                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal( title, message, details, MessageButtonPreset.Ok, MessageIcon.Error );
                return;
            }

            // The polling list mirrors the write list: the selected block's actual comes first,
            // then the RB actual when the RB target was written.
            List<string> checkBlockModes = new List<string>( 2 );
            checkBlockModes.Add( newActualBlockModePath );

            if( newBlockModeScale > 1 )
            {
                checkBlockModes.Add( "RB.MODE_BLK.ACTUAL" );
            }

            // Polls at most 15 times, sleeping one second before each read, which gives the device
            // about 15 seconds to settle. The loop breaks early once every polled actual equals
            // newBlockMode.
            int i = 0;
            do
            {
                i++;
                Thread.Sleep( 1000 );

                actualModeReadResults = this.UipTools.Device.ReadParameters( checkBlockModes, QueuePriority.High );

                // A read failure during polling aborts at once instead of retrying.
                if(
                    actualModeReadResults[0].Status != ReadStatus.Ok ||
                    (
                        newBlockModeScale > 1 &&
                        actualModeReadResults[1].Status != ReadStatus.Ok
                    )
                )
                {
                    title = ResourceManager.FindString( "STR_ChangeBlockModeFailedMsg" );
                    message = ResourceManager.FindString( "STR_CheckConnectionAndTryAgainMsg" );
                    details = ResourceManager.FindString( "STR_ErrorReadingBlockModeConfigurationMsg" );
                    this.UipTools.Dialog.Progress.Hide();
                    this.UipTools.Dialog.Message.ShowModal( title, message, details, MessageButtonPreset.Ok, MessageIcon.Error );
                    return;
                }

                if( (BlockMode)actualModeReadResults[0].Value == newBlockMode && (newBlockModeScale == 1 || (BlockMode)actualModeReadResults[1].Value == newBlockMode) )
                {
                    break;
                }
            }
            while( i < 15 );

            // Starts an asynchronous refresh of the write-protect status with no callbacks,
            // whether or not the mode check below passes.
            this.UipTools.Device.BeginReadParameters( new List<string>() { "Status-WriteProtectStatus" }, QueuePriority.High, null, null );

            // The last poll decides the outcome: if it still differs from newBlockMode after all
            // attempts, the device is reported as not having applied the change.
            if( (BlockMode)actualModeReadResults[0].Value != newBlockMode || ( newBlockModeScale > 1 && (BlockMode)actualModeReadResults[1].Value != newBlockMode ) )
            {
                this.UipTools.Dialog.Progress.Hide();
                title = ResourceManager.FindString( "STR_ChangeBlockModeFailedMsg" );
                message = ResourceManager.FindString( "STR_CheckDeviceAndTryAgainMsg" );
                details = ResourceManager.FindString( "STR_BlockModeConfigurationInvalidMsg" );
                this.UipTools.Dialog.Message.ShowModal( title, message, details, MessageButtonPreset.Ok, MessageIcon.Error );
                return;
            }

            // Reached only when the last poll matched; the progress text is cleared before the
            // final hide.
            this.UipTools.Dialog.Progress.UpdateText( string.Empty );
            this.UipTools.Dialog.Progress.Hide( true, 2000 );
        }
    }
}
