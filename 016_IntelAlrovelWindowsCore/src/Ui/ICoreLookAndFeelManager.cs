/*
 * Adds a method that applies one UX key/value property.
 */
using Intel.Alrovel.Common.Ui;

namespace Intel.Alrovel.Windows.Core.Ui
{
    public interface ICoreLookAndFeelManager : ILookAndFeelManager
    {
        void UpdateUxProperty(Common.Core.KeyValuePair property);
    }
}
