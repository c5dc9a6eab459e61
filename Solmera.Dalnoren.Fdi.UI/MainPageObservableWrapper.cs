/*
 * Holds the current root page in an observable object, so setting Handle goes through the base
 * class's Set helper under the name "Handle".
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.Fdi.UI
{
    public class MainPageObservableWrapper : ObservableObject
    {
        private IPage handle;

        public IPage Handle
        {
            get
            {
                return this.handle;
            }

            set
            {
                this.Set<IPage>("Handle", ref this.handle, value);
            }
        }
    }
}
