/*
 * Holds string constants for proof test reporting: the 4 mA and 20 mA target outputs as
 * three-decimal text, and English and German names of the level, distance and analog output
 * verification steps and of the Smart Echo level test.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    #region Constants
    public static class Constants
    {
        /// <summary>
        /// Kept as text with three decimals, so any text matched against them must use that same
        /// format.
        /// </summary>
        public const string TargetOutput4mA = "4.000";
        public const string TargetOutput20mA = "20.000";
        public const string LevelVerification = "Level Verification";
        public const string LevelVerification1 = "Level Verification 1";
        public const string LevelVerification2 = "Level Verification 2";
        public const string DistanceVerification = "Distance Verification";
        public const string DistanceVerification1 = "Distance Verification 1";
        public const string DistanceVerification2 = "Distance Verification 2";
        /// <summary>
        /// The loop-current names do not mention the current: the 4 mA step is analog output
        /// verification 1 and the 20 mA step is verification 2.
        /// </summary>
        public const string LoopCurrent4mA = "Analog Output Verification 1";
        public const string LoopCurrent20mA = "Analog Output Verification 2";
        public const string AOVerificationReport = "Analog Output Verification";
        public const string SmartEchoLevelTest = "Smart Echo Level Test";

        #region German Constants
        //German
        public const string LevelVerificationDe = "Füllstandsverifizierung";
        /// <summary>
        /// Each German name parallels an English one, and SmartEchoLevelTest has no German
        /// counterpart.
        /// </summary>
        public const string LevelVerification1De = "Verifikation 1 des Füllstands";
        public const string LevelVerification2De = "Verifikation 2 des Füllstands";
        public const string DistanceVerificationDe = "Verifikation des Abstands";
        public const string DistanceVerification1De = "Verifikation 1 des Abstands";
        public const string DistanceVerification2De = "Verifikation 2 des Abstands";
        public const string LoopCurrent4mADe = "Verifikation 1 des Analogausgangs";
        public const string LoopCurrent20mADe = "Verifikation 2 des Analogausgangs";
        public const string AOVerificationDe = "Verifikation des Analogausgangs";
        #endregion
    }
    #endregion
}
