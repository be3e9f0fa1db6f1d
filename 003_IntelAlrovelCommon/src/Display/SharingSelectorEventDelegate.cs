/*
 * Handler signature that receives the arguments of a sharing dialog event.
 */
namespace Intel.Alrovel.Common.Display
{
    public delegate void SharingSelectorEventDelegate(SharingDialogArgs e);
}
