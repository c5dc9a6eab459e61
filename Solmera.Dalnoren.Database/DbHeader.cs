using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Database
{
    /// <summary>
    /// Header of a device history database (.RMDB): the device the trends were read from.
    /// Stored as the single row of the table DbHeader.
    /// </summary>
    public class DbHeader
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DbHeader"/> class.
        /// </summary>
        public DbHeader()
        {
            // Strings start empty rather than null, and the numeric fields start at zero.
            this.ProtocolType = ProtocolType.UnSpecified;
            this.Manufacturer = 0;
            this.DeviceType = 0;
            this.SerialNumber = string.Empty;
            this.ModelCode = string.Empty;
            this.Tag = string.Empty;
            this.DeviceRevision = string.Empty;
            this.DbFormat = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DbHeader"/> class.
        /// </summary>
        /// <param name="header">The object to be copied as new instance.</param>
        public DbHeader(DbHeader header)
        {
            // Every field is copied, including DbHeaderId, so the copy keeps the same row id.
            if (header == null)
            {
                throw new ArgumentNullException("header");
            }

            this.DbHeaderId = header.DbHeaderId;
            this.ProtocolType = header.ProtocolType;
            this.Manufacturer = header.Manufacturer;
            this.DeviceType = header.DeviceType;
            this.SerialNumber = header.SerialNumber;
            this.ModelCode = header.ModelCode;
            this.Tag = header.Tag;
            this.DeviceRevision = header.DeviceRevision;
            this.DbFormat = header.DbFormat;
        }

        /// <summary>
        /// Gets or sets the header id, assigned by sqlite database.
        /// </summary>
        public long DbHeaderId { get; set; }

        /// <summary>
        /// Gets or sets the protocol of the device.
        /// </summary>
        public ProtocolType ProtocolType { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer id of the device.
        /// </summary>
        public long Manufacturer { get; set; }

        /// <summary>
        /// Gets or sets the device type code.
        /// </summary>
        public long DeviceType { get; set; }

        /// <summary>
        /// Gets or sets the (final assembly) serial number of the device.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the model code of the device.
        /// </summary>
        public string ModelCode { get; set; }

        /// <summary>
        /// Gets or sets the tag of the device.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Gets or sets the device software revision, digits without the dot (e.g. "210").
        /// </summary>
        public string DeviceRevision { get; set; }

        /// <summary>
        /// Gets or sets the format version of the database.
        /// </summary>
        public long DbFormat { get; set; }
    }
}
