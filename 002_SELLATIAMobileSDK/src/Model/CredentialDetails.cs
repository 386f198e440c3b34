/*
 * Holds a member's credential state: ids, the current security question, password and question
 * change dates, and ForceLogout.
 */
using System;

namespace SELLATIA.MobileSDK.Model
{
	public class CredentialDetails: SELLATIAMobileObject
	{
		public CredentialDetails ()
		{
		}
		public bool ForceLogout{ get; set;}
		public string MembershipId { get; set;}
		public string individualId{ get; set;}
		public string SecurityQuestionText{ get; set;}
		public string SecurityQuestionType{ get; set;}
		/// <summary>
		/// Unset dates stay DateTime.MinValue, the DateTime default.
		/// </summary>
		public DateTime PasswordUpdatedDate{ get; set;}
		public DateTime SecurityQuestionUpdatedDate{ get; set;}
	}
}
