/*
 * Runs every dispatcher request synchronously on the calling thread, so code written against
 * IDispatcherHelper executes immediately without a UI dispatcher. The Begin and non-Begin variants
 * behave the same way. Each one runs the action inline and passes any exception to the optional
 * handler. It also swallows anything the handler itself throws, so no call lets an exception
 * escape.
 */
using System;

namespace Intel.Alrovel.Utilities.Helper.Stub {
   public class StubDispatcherHelper : IDispatcherHelper {
      /// <summary>
      /// A null action throws NullReferenceException inside the try block, and that exception goes
      /// to the handler like any other failure.
      /// </summary>
      public void BeginInvokeAction( Action action, Action<Exception> exceptionAction ) {
         try {
            action.Invoke();
         } catch ( Exception e ) {
            try {
               exceptionAction?.Invoke( e );
            } catch {
               // pass
            }
         }
      }

      public void BeginInvokeActionArgs<T>( Action<T> action, T args, Action<Exception> exceptionAction ) {
         try {
            action.Invoke( args );
         } catch ( Exception e ) {
            try {
               exceptionAction?.Invoke( e );
            } catch {
               // pass
            }
         }
      }

      public void InvokeAction( Action action, Action<Exception> exceptionAction ) {
         try {
            action.Invoke();
         } catch ( Exception e ) {
            try {
               exceptionAction?.Invoke( e );
            } catch {
               // pass
            }
         }
      }

      public void InvokeActionArgs<T>( Action<T> action, T args, Action<Exception> exceptionAction ) {
         try {
            action.Invoke( args );
         } catch ( Exception e ) {
            try {
               exceptionAction?.Invoke( e );
            } catch {
               // pass
            }
         }
      }

      public void BeginInvokeShutdown( System.Windows.Threading.DispatcherPriority priority ) {
         // no dispatcher to shut down: actions run inline
      }
   }
}
