/*
 * Builds a proof-test record from the type, date and overall outcome, adds a checksum computed
 * from it and the serial number, and writes four fields to the device in one high-priority batch.
 * The outcome is stored as 0 for pass and 1 for fail. Write returns true only when no write result
 * reports a status other than Ok.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
	public class PtResultWriter : PtResultPostman
	{
		public bool Write(UipUiTools uipTools, PtType type, DateTime date, bool result, uint serialNo)
		{
			PtDeviceResult ptDeviceResult = new PtDeviceResult
			{
				Type = type,
				Date = date,
				Result = ((!result) ? 1u : 0u)
			};
			uint value = CalculateChecksum(ptDeviceResult, serialNo);
			List<WriteSpecifier> ptDeviceResults = new List<WriteSpecifier>
			{
				new WriteSpecifier("CM_ProofTest-TestType", ptDeviceResult.Type),
				new WriteSpecifier("CM_ProofTest-TestDate", date),
				new WriteSpecifier("CM_ProofTest-Result", ptDeviceResult.Result),
				new WriteSpecifier("CM_ProofTest-ChkSum", value)
			};
			List<WriteResult> source = uipTools.Device.WriteParameters(ptDeviceResults, QueuePriority.High);
			return !source.Any((WriteResult writeResult) => writeResult.Status != WriteStatus.Ok);
		}
	}
}
