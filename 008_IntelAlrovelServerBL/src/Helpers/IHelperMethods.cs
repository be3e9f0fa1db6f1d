namespace Intel.Alrovel.Server.BL.Helpers
{
   public interface IHelperMethods
   {
      string GetCurrentCultureString();
   }
}
