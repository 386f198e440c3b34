using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SELLATIA.MobileSDK.Model
{
	/// <summary>
	/// A kind of synchronised content and the time stamp of the copy the app holds.
	/// </summary>
	public class ContentType
	{
		public string Type { get; set; }
		public string UpdateDate { get; set; }
	}

	/// <summary>
	/// The new content of one kind: content is the JSON array of its rows.
	/// </summary>
	public class SynchronizeContents
	{
		public string contentType { get; set; }
		public string timeStamp { get; set; }
		public JToken content { get; set; }
	}

	public class SynchronizeRequest
	{
		public int deviceId { get; set; }
		public string locale { get; set; }
		public Content[] content { get; set; }

		public class Content
		{
			public string contentType { get; set; }
			public string timeStamp { get; set; }
		}
	}

	/// <summary>
	/// The synchronize answer is a bare JSON array.
	/// </summary>
	public class SynchronizeResponse : List<SynchronizeContents>
	{
	}

	/// <summary>
	/// A section of the terms; the app keeps these as rows of its TermsAndConditions table.
	/// </summary>
	public class TermsAndConditions
	{
		public int SectionID { get; set; }
		public string Heading { get; set; }
		public string Body { get; set; }
	}

	public class Language
	{
		public string cultureCode { get; set; }
		public string locale { get; set; }
		public string name { get; set; }
	}

	public class GetInterfaceLanguagesRequest
	{
		public int deviceId { get; set; }
	}

	public class GetContentLanguagesRequest
	{
		public int deviceId { get; set; }
		public string membershipNumber { get; set; }
	}

	public class GetLanguagesResponse
	{
		public List<Language> Languages { get; set; }
	}
}
