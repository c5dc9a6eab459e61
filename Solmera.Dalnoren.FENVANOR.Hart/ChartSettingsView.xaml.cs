namespace Solmera.Dalnoren.FENVANOR.Hart
{
}
