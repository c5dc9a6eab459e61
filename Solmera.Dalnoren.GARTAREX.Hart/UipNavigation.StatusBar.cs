using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    public partial class UipNavigation
    {
        /// <summary>
        /// Creates the startup page that puts the status bar (tag, device, protocol, serial number, revisions and
        /// alert summary of the GARTAREX HART device) on the root page, then goes on to the history database.
        /// </summary>
        /// <returns>The startup status bar page.</returns>
        private IPage CreateStartupStatusBar()
        {
            // Startup chain step: after this page, navigation goes to the
            // "StartupDeviceHistoryDatabase" key in the page map.
            var initInfo = new StartupInitInfo
            {
                IsLast = false,
                NavigateAfter = "StartupDeviceHistoryDatabase",
            };

            // PackageVersion is this assembly's version, not a device value. Alert summary status
            // comes from the navigation's shared alert information provider.
            var statusBarInitInfo = new ConfigStatusBarInitInfo
            {
                TagParameters = new List<string> { "CM_HART-Tag", "CM_HART-LongTag" },
                Protocol = ProtocolType.Hart,
                DeviceType = DeviceType.GARTAREX,
                SerialNumberParameter = "CM_Factory-FinalAssemblySerialNo_0",
                SoftwareRevisionParameter = "DeviceInfo-ApplSWVerNum",
                ModelCodeParameter = "CM_Factory-ModelCode_0",
                PackageVersion = typeof(UipNavigation).Assembly.GetName().Version.ToString(),
                AlertSummaryParameter = "AlertBitTree-AlertSummary",
                ProvideAlertSummaryStatus = this.alertInformationProvider.ProvideAlertSummaryStatus,
            };

            // The status bar is placed on RootPage.
            return new ConfigStartupStatusBarViewModel(this.UipTools, this.RootPage, initInfo, statusBarInitInfo);
        }
    }
}
