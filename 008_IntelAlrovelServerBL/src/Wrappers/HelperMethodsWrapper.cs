using Intel.Alrovel.Server.BL.Helpers;

namespace Intel.Alrovel.Server.BL.Wrappers
{
   /// <summary>
   /// Wrapper class to register HelperMethods provide functionality of HelperMethods class via Dependency Registration
   /// </summary>
   class HelperMethodsWrapper: IHelperMethods
   {
      /// <summary>
      /// Gets the current culture string.
      /// </summary>
      /// <returns>The current culture string.</returns>
      public string GetCurrentCultureString()
      {
         // Instance wrapper over the static helper so culture lookup can be injected and replaced
         // in tests.
         return HelperMethods.GetCurrentCultureString();
      }
   }
}
