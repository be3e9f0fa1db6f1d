using Intel.Alrovel.Server.DA;

namespace Intel.Alrovel.Server.BL
{
   public class AuthService
   {
      private readonly IDataAccess _dataAccess;

      public AuthService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }
   }
}
