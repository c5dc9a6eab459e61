using Solmera.Dalnoren.Framework;
using System.Data.SQLite;
using Solmera.Dalnoren.Database.GARTAREX.Converter;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    public enum DatabaseManagerState
    {
        Stop,
        Pause,
        Unpause,
        Initialize,
        AlertLog,
        DataLog,
    }

    /// <summary>
    /// RecordType
    /// </summary>
    public enum RecordType
    {
        Live,
        Long,
        Short,
        Alert,
    }
}
