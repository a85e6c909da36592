/*
 * Station list entry that adds a loading flag and a replaceable dispose command to a display
 * station. Each setter notifies only on a real change. Dispose runs whatever command is set, with
 * a null parameter.
 */
using System.Windows.Input;

namespace MelteZo.Model
{
    public class DisplayServiceStationPlaceholder : DisplayServiceStation
    {
        private bool isLoading;

        private ICommand disposeCommand;


        public void Dispose()
        {
            // When no command has been assigned, Dispose does nothing.
            DisposeCommand?.Execute(null);
        }

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                if (isLoading == value)
                {
                    return;
                }

                isLoading = value;
                OnPropertyChanged();
            }
        }

        public ICommand DisposeCommand
        {
            get => disposeCommand;
            set
            {
                // Equals is used here so that reassigning the same or an equal command raises no
                // change notification.
                if (Equals(disposeCommand, value))
                {
                    return;
                }

                disposeCommand = value;
                OnPropertyChanged();
            }
        }
    }
}
