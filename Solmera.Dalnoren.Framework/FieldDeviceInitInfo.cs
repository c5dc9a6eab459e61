/*
 * Holds two device location strings that are set once, in the constructor. A null string throws
 * ArgumentNullException, and an empty string throws ArgumentOutOfRangeException.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
  public class FieldDeviceInitInfo
  {
    #region Properties

    public string InternalDeviceLocation { get; private set; }

    public string ExternalDeviceLocation { get; private set; }

    #endregion

    #region Public methods

    public FieldDeviceInitInfo(string internalDeviceLocation, string externalDeviceLocation)
    {
      // The internal location is checked first, so when both are invalid, only its exception is
      // thrown.
      InternalDeviceLocation = internalDeviceLocation ?? throw new ArgumentNullException("internalDeviceLocation");
      if (InternalDeviceLocation == string.Empty)
      {
        throw new ArgumentOutOfRangeException("internalDeviceLocation", "Passed info cannot be empty");
      }

      // Whitespace-only text passes, since only the empty string is rejected.
      ExternalDeviceLocation = externalDeviceLocation ?? throw new ArgumentNullException("externalDeviceLocation");
      if (ExternalDeviceLocation == string.Empty)
      {
        throw new ArgumentOutOfRangeException("externalDeviceLocation", "Passed info cannot be empty");
      }
    }

    #endregion
  }
}
