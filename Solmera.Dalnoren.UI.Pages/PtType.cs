namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// Класс точности
   /// </summary>
   public enum PtType: uint
   {
      /// <summary>
      /// Не определен
      /// </summary>
      Undefined = 0,

      /// <summary>
      /// Класс точности А
      /// </summary>
      A = 1,

      /// <summary>
      /// Класс точности B
      /// </summary>
      B = 2,

      /// <summary>
      /// Класс точности C
      /// </summary>
      C = 3,

      /// <summary>
      /// Класс точности D
      /// </summary>
      D = 4,

      /// <summary>
      /// Класс точности E
      /// </summary>
      E = 5,

      /// <summary>
      /// Класс точности F
      /// </summary>
      F = 6,

      /// <summary>
      /// Класс точности G
      /// </summary>
      G = 7,

      // Names used by the GARTAREX proof test pages and report: the feature of each proof test.

      /// <summary>Same as <see cref="Undefined"/>.</summary>
      None = Undefined,

      /// <summary>Feature A, 4 and 20 mA loop check and a level verification: same as <see cref="A"/>.</summary>
      FeatureA = A,

      /// <summary>Same as <see cref="FeatureA"/>.</summary>
      Ao4And20mA_LoopCheck = A,

      /// <summary>Feature B, 4 and 20 mA loop check and two independent level verifications: same as <see cref="B"/>.</summary>
      Ao4And20mA_DualVerification = B,

      /// <summary>Feature C, a level verification: same as <see cref="C"/>.</summary>
      FeatureC = C,

      /// <summary>Same as <see cref="FeatureC"/>.</summary>
      FourmA_LVVerification = C,

      /// <summary>Feature D, a 4 mA loop check: same as <see cref="D"/>.</summary>
      FeatureD = D,

      /// <summary>Same as <see cref="FeatureD"/>.</summary>
      FourmA_LoopCheck = D,

      /// <summary>Feature E, the Smart Echo level test: same as <see cref="E"/>.</summary>
      FeatureE = E,

      /// <summary>Same as <see cref="FeatureE"/>.</summary>
      SmartEchoCommonEchoBand = E,

      /// <summary>Feature F, the Smart Echo level test and an independent level verification: same as <see cref="F"/>.</summary>
      SmartEchoVerification = F,

      /// <summary>Same as <see cref="SmartEchoVerification"/>.</summary>
      TwoIndependentLevelPerCheckSmartEcho = F,

      /// <summary>Feature G, the 4 and 20 mA analog output check: same as <see cref="G"/>.</summary>
      AnalogOutputPerCheck = G,

      /// <summary>Same as <see cref="AnalogOutputPerCheck"/>.</summary>
      Ao4And20mA_Segmented_LoopCheck = G,

      /// <summary>The last proof test type: same as <see cref="G"/>.</summary>
      EmptyBin = G,
   }
}
