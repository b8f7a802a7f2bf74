using System;
using System.Threading;

namespace CALBEREL.Outlook.Forms.Core
{
   /// <summary>
   /// Runs a check until it succeeds, at most a_maxTries times with a_msecBetweenTries between the tries.
   /// </summary>
   internal class RetrySomething
   {
      private readonly int _maxTries;
      private readonly int _msecBetweenTries;

      public RetrySomething(int a_maxTries, int a_msecBetweenTries)
      {
         _maxTries = a_maxTries;
         _msecBetweenTries = a_msecBetweenTries;
      }

      /// <summary>
      /// Returns whether the check succeeded within the tries.
      /// </summary>
      public bool In_Execute(Func<bool> a_check)
      {
         for (int i = 0; i < _maxTries; i++)
         {
            if (a_check())
               return true;

            Thread.Sleep(_msecBetweenTries);
         }

         return false;
      }
   }
}
