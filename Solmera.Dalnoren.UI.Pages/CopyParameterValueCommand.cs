/*
 * A WPF command that copies one parameter's display text to the clipboard. The owning view model
 * assigns Parameter. Each real change raises CanExecuteChanged so bound controls ask CanExecute
 * again, which returns true whenever a parameter is set.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Solmera.Dalnoren.UI.Pages
{
    public class CopyParameterValueCommand : ICommand
    {
        private IParameterViewModel parameter;

        public event EventHandler CanExecuteChanged;

        internal IParameterViewModel Parameter
        {
            get { return parameter; }
            set
            {
                if( Parameter != value )
                {
                    parameter = value;
                    CanExecuteChanged?.Invoke( this, new EventArgs( ) );
                }
            }
        }

        public void Execute( object param )
        {
            // A set parameter whose text is null still counts as executable, but Execute skips
            // Clipboard.SetText and copies nothing.
            if( Parameter?.DisplayValueText != null )
            {
                Clipboard.SetText( Parameter.DisplayValueText );
            }
        }

        public bool CanExecute( object param )
        {
            return Parameter != null;
        }
    }
}
