using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// What the device file loaders fill: parameters and their relations.
    /// </summary>
    public interface IFieldDeviceLoad
    {
        /// <summary>
        /// Gets the folder of the device files on disk.
        /// </summary>
        string ExternalDeviceLocation { get; }

        /// <summary>
        /// Gets the resource name prefix of the device files in the UIP assembly.
        /// </summary>
        string InternalDeviceLocation { get; }

        Dictionary<string, IParameter> GetAllParameters();

        /// <summary>
        /// In FieldDeviceModel, a name already added only takes the new validation; the existing
        /// parameter stays.
        /// </summary>
        void AddParameter(IParameterInfo info, IParameterValidation validation);

        void AddUnitRelation(string name, List<string> childNames);

        /// <summary>
        /// In FieldDeviceModel, the children name unit relations, which must be added first. Names
        /// not found are dropped.
        /// </summary>
        void AddPresentationUnitRelation(string name, List<string> childNames);

        void AddRefreshRelation(string name, List<string> childNames);

        void AddForceRefreshRelation(string name, List<string> childNames);
    }
}
