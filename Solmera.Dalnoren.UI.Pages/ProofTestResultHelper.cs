/*
 * Maps a proof-test type to its localized display name, using one ResourceManager string key for
 * each of the seven listed PtType values.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    public abstract class ProofTestResultHelper
    {
        public static string GetProofTestName(PtType type)
        {
            switch (type)
            {
                case PtType.A:
                    return ResourceManager.FindString("STR_FeatureA");
                case PtType.B:
                    return ResourceManager.FindString("STR_FeatureB");
                case PtType.C:
                    return ResourceManager.FindString("STR_FeatureC");
                case PtType.D:
                    return ResourceManager.FindString("STR_FeatureD");
                case PtType.E:
                    return ResourceManager.FindString("STR_FeatureE");
                case PtType.F:
                    return ResourceManager.FindString("STR_FeatureF");
                case PtType.G:
                    return ResourceManager.FindString("STR_FeatureG");
            }

            // Reached for any PtType value without a case above, for example a number cast to
            // PtType that matches no listed member.
            return null;
        }
    }
}
