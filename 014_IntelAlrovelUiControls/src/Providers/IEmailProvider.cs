/*
 * Supplies an email address as a string through a replaceable interface.
 */
namespace Intel.Alrovel.UiControls.Providers
{
    public interface IEmailProvider
    {
        string GetEmail();
    }
}
