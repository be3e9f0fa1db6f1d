namespace Intel.Alrovel.UiControls.Hub.QuickAccessView
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Class ParticipantsModel.
    /// Implements the <see cref="System.ComponentModel.INotifyPropertyChanged" />
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public class ParticipantsModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The _participants table height
        /// </summary>
        private double _participantsTableHeight;
        /// <summary>
        /// The _participants table width
        /// </summary>
        private double _participantsTableWidth;
        /// <summary>
        /// The _participants count
        /// </summary>
        private int _participantsCount;
        /// <summary>
        /// Gets or sets the participants count.
        /// </summary>
        /// <value>The participants count.</value>
        public int ParticipantsCount
        {
            get
            {
                return this._participantsCount;
            }
            set
            {
                // The event fires only on an actual change, so repeated identical assignments do
                // not refresh bindings.
                if (this._participantsCount != value)
                {
                    this._participantsCount = value;
                    // The name is passed as a literal rather than through the CallerMemberName
                    // default, so it must be kept in step with the property name.
                    this.OnPropertyChanged("ParticipantsCount");
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of the participants table.
        /// </summary>
        /// <value>The height of the participants table.</value>
        public double ParticipantsTableHeight
        {
            get
            {
                return this._participantsTableHeight;
            }
            set
            {
                // double.Equals treats NaN as equal to NaN, so setting NaN again raises nothing. A
                // != comparison would raise every time.
                if (!this._participantsTableHeight.Equals(value))
                {
                    this._participantsTableHeight = value;
                    this.OnPropertyChanged("ParticipantsTableHeight");
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the participants table.
        /// </summary>
        /// <value>The width of the participants table.</value>
        public double ParticipantsTableWidth
        {
            get
            {
                return this._participantsTableWidth;
            }
            set
            {
                if (!this._participantsTableWidth.Equals(value))
                {
                    this._participantsTableWidth = value;
                    this.OnPropertyChanged("ParticipantsTableWidth");
                }
            }
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the handler is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
