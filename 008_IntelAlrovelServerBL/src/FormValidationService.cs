using Intel.Alrovel.Server.DA;

namespace Intel.Alrovel.Server.BL
{
   public class FormValidationService
   {
      private readonly IDataAccess _dataAccess;

      public FormValidationService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }
   }
}
