/*
 * Turns any exception into a plain FaultException whose text holds the source, message and stack
 * trace of the exception and of each inner exception, so the details reach a WCF client as an
 * untyped fault.
 */
using System;
using System.ServiceModel;
using System.Text;

namespace SolnoRix.Wcf
{
    public static class WcfExceptionHelper
    {
        public static void RaiseGenericFaultException(this Exception ex)
        {
            var sb = new StringBuilder();
            AddException(sb, ex);
            throw new FaultException(sb.ToString());
        }

        private static void AddException(StringBuilder sb, Exception ex)
        {
            if (ex.Source != null)
            {
                sb.Append($"Source: {ex.Source} ");
                sb.AppendLine();
            }
            sb.Append($"Message: {ex.Message} ");
            sb.AppendLine();

            if (ex.StackTrace != null)
            {
                sb.Append($"StackTrace: {ex.StackTrace} ");
                sb.AppendLine();
            }

            // Recursion walks the InnerException chain until it reaches null, putting an "Inner
            // Exception..." line and a blank line before each level.
            if (ex.InnerException != null)
            {
                sb.AppendLine("Inner Exception...");
                sb.AppendLine();
                AddException(sb, ex.InnerException);
            }
        }
    }
}
