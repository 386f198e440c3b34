/*
 * An exception whose Source is set to "LogManager" on construction.
 */
using System;

namespace AssistanceApp
{
	public class SELLATIADebugger : Exception
	{
		public SELLATIADebugger(string message) : base(message)
		{
			this.Source = "LogManager";
		}
	}
}
