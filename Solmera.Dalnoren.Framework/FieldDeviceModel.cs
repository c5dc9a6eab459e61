using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Holds what a device file describes of a device: parameters, registers, relations and 65k commands.
    /// </summary>
    public class FieldDeviceModel : IFieldDeviceModel, ISolmeraFieldDeviceLoad
    {
        /// <summary>
        /// A new model starts in Initialized, the same state Reset returns it to.
        /// </summary>
        public FieldDeviceModel(IUnitConverter unitConverter, IUnitConverter rangeUnitConverter, IFieldDeviceOptions options)
        {
            this.UnitConverter = unitConverter;
            this.RangeUnitConverter = rangeUnitConverter;
            this.Options = options;
            this.DeviceState = FieldDeviceState.Initialized;
        }

        public FieldDeviceInfo DeviceInformation { get; set; }

        public IFieldDeviceOptions Options { get; }

        public FieldDeviceState DeviceState { get; set; }

        public IUnitConverter UnitConverter { get; }

        public IUnitConverter RangeUnitConverter { get; }

        /// <summary>
        /// The locations default to empty rather than null, so loaders can combine them into paths
        /// without a null check.
        /// </summary>
        public string ExternalDeviceLocation { get; set; } = string.Empty;

        public string InternalDeviceLocation { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether reads and writes go to the device while it is offline.
        /// </summary>
        public bool IsCommunicationFailureSimulated { get; set; }

        public Dictionary<string, IParameter> Parameters { get; } = new Dictionary<string, IParameter>();

        public Dictionary<string, IParametersCollection> Collections { get; } = new Dictionary<string, IParametersCollection>();

        public Dictionary<string, IParametersArray> Arrays { get; } = new Dictionary<string, IParametersArray>();

        public List<string> RangeUnitParameters { get; } = new List<string>();

        public Dictionary<string, UnitRelation> UnitRelations { get; } = new Dictionary<string, UnitRelation>();

        public Dictionary<string, PresentationUnitRelation> PresentationUnitRelations { get; } = new Dictionary<string, PresentationUnitRelation>();

        public Dictionary<string, RefreshRelation> RefreshRelations { get; } = new Dictionary<string, RefreshRelation>();

        public Dictionary<string, RefreshRelation> ForceRefreshRelations { get; } = new Dictionary<string, RefreshRelation>();

        public Dictionary<string, Solmera65kCommand> Solmera65kCommands { get; } = new Dictionary<string, Solmera65kCommand>();

        public SortedDictionary<ushort, IParameter> InputRegisters { get; } = new SortedDictionary<ushort, IParameter>();

        public SortedDictionary<ushort, IParameter> HoldingRegisters { get; } = new SortedDictionary<ushort, IParameter>();

        /// <summary>
        /// Gets or sets what only the device's protocol knows of it, filled by the protocol's device file loader
        /// (for Foundation Fieldbus a FieldbusFieldDeviceModel: the block index and subindex of each parameter);
        /// null if the protocol needs nothing more. <see cref="Reset"/> clears it.
        /// </summary>
        public object ProtocolSpecificModel { get; set; }

        /// <summary>
        /// This returns the live dictionary, not a copy, so a caller that adds or removes entries
        /// changes the model itself.
        /// </summary>
        public Dictionary<string, IParameter> GetAllParameters()
        {
            return this.Parameters;
        }

        /// <summary>
        /// A null name returns null here instead of reaching Dictionary, which would throw on a
        /// null key. An unknown name also returns null.
        /// </summary>
        public IParameter GetParameter(string name)
        {
            IParameter parameter = null;
            if (name != null)
            {
                this.Parameters.TryGetValue(name, out parameter);
            }

            return parameter;
        }

        /// <summary>
        /// Adds the parameter, or takes the new validation for a parameter already known.
        /// </summary>
        public void AddParameter(IParameterInfo info, IParameterValidation validation)
        {
            // A repeated name keeps the existing parameter instance and its info, and only merges
            // the new validation into it. Duplicates therefore never throw.
            IParameter parameter;
            if (this.Parameters.TryGetValue(info.Name, out parameter))
            {
                parameter.Validation.Update(validation);
                return;
            }

            this.Parameters.Add(info.Name, ParameterFactory.Create(info, validation));
        }

        /// <summary>
        /// Makes the parameter the unit of each child parameter.
        /// </summary>
        public void AddUnitRelation(string name, List<string> childNames)
        {
            // If the unit parameter is unknown, the whole relation is dropped and no child gets a
            // unit.
            IParameter unit = this.GetParameter(name);
            if (unit == null)
            {
                Logger.Trace(TraceLevel.Warning, "Unit relation '{0}' names no parameter.", name);
                return;
            }

            UnitRelation relation;
            // Calls with the same name add to one relation. Children are not deduplicated, so a
            // name listed twice is added twice.
            if (!this.UnitRelations.TryGetValue(name, out relation))
            {
                relation = new UnitRelation(unit);
                this.UnitRelations.Add(name, relation);
            }

            foreach (IParameter child in this.GetParameters(childNames))
            {
                // This overwrites any earlier unit of the child, so the last relation that names a
                // child decides its unit.
                child.Unit.DeviceUnit = unit;
                relation.Children.Add(child);
            }
        }

        /// <summary>
        /// Ties the presentation unit parameter to the unit relations named by the children.
        /// </summary>
        public void AddPresentationUnitRelation(string name, List<string> childNames)
        {
            IParameter unit = this.GetParameter(name);
            if (unit == null)
            {
                Logger.Trace(TraceLevel.Warning, "Presentation unit relation '{0}' names no parameter.", name);
                return;
            }

            // Each call builds a new relation and replaces any earlier one of that name, unlike
            // unit relations, which merge. Child names count only if their unit relation was added
            // before this call. Other names are dropped without a log entry.
            var relation = new PresentationUnitRelation(unit);
            foreach (string childName in childNames)
            {
                UnitRelation unitRelation;
                if (this.UnitRelations.TryGetValue(childName, out unitRelation))
                {
                    relation.Relations.Add(unitRelation);
                }
            }

            this.PresentationUnitRelations[name] = relation;
        }

        /// <summary>
        /// Names the parameters to read again after the parameter is written.
        /// </summary>
        public void AddRefreshRelation(string name, List<string> childNames)
        {
            this.AddRefreshRelation(this.RefreshRelations, name, childNames);
        }

        /// <summary>
        /// Names the parameters to read again, even if they are up to date, after the parameter is written.
        /// </summary>
        public void AddForceRefreshRelation(string name, List<string> childNames)
        {
            this.AddRefreshRelation(this.ForceRefreshRelations, name, childNames);
        }

        /// <summary>
        /// Removes all that was loaded.
        /// </summary>
        public void Reset()
        {
            // Parameters are disposed before the dictionary is cleared, because Clear only drops
            // the references.
            foreach (IParameter parameter in this.Parameters.Values)
            {
                parameter.Dispose();
            }

            this.Parameters.Clear();
            this.Collections.Clear();
            this.Arrays.Clear();
            this.RangeUnitParameters.Clear();
            this.UnitRelations.Clear();
            this.PresentationUnitRelations.Clear();
            this.RefreshRelations.Clear();
            this.ForceRefreshRelations.Clear();
            this.Solmera65kCommands.Clear();
            this.InputRegisters.Clear();
            this.HoldingRegisters.Clear();
            this.ProtocolSpecificModel = null;
            this.DeviceState = FieldDeviceState.Initialized;
        }

        /// <summary>
        /// Both refresh kinds share this method. As with unit relations, a repeated name adds more
        /// children to the same relation.
        /// </summary>
        private void AddRefreshRelation(Dictionary<string, RefreshRelation> relations, string name, List<string> childNames)
        {
            IParameter parent = this.GetParameter(name);
            if (parent == null)
            {
                Logger.Trace(TraceLevel.Warning, "Refresh relation '{0}' names no parameter.", name);
                return;
            }

            RefreshRelation relation;
            if (!relations.TryGetValue(name, out relation))
            {
                relation = new RefreshRelation(parent);
                relations.Add(name, relation);
            }

            // This enumerates the lazy iterator. Unknown child names are logged and skipped, and
            // duplicates are kept.
            relation.Children.AddRange(this.GetParameters(childNames));
        }

        /// <summary>
        /// The iterator is deferred, so the lookups and the warnings happen only when a caller
        /// enumerates it.
        /// </summary>
        private IEnumerable<IParameter> GetParameters(List<string> names)
        {
            foreach (string name in names)
            {
                IParameter parameter = this.GetParameter(name);
                if (parameter != null)
                {
                    yield return parameter;
                }
                else
                {
                    Logger.Trace(TraceLevel.Warning, "Relation names unknown parameter '{0}'.", name);
                }
            }
        }
    }
}
