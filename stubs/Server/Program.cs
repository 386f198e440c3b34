// Replacement server: stands in for the maker's web API, check-in API, country-guide pages and
// live-chat API, answering from its data file (data.json beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SELLATIA.MobileSDK;

namespace AssistanceServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var app = Build(args, Console.Out);
			var store = app.Services.GetRequiredService<Store>();
			var chat = app.Services.GetRequiredService<Chat>();
			// Console lines go to the chat agent until the input ends.
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
					lock (store.Lock)
						chat.AgentLine(line);
			}) { IsBackground = true }.Start();
			app.Run();
		}

		/// <summary>Builds the server (not started) for the addresses given by --urls.</summary>
		public static WebApplication Build(string[] args, TextWriter console)
		{
			var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
			builder.Logging.ClearProviders();
			var store = new Store(Path.Combine(AppContext.BaseDirectory, "data.json"), console);
			var api = new WebApi(store);
			var chat = new Chat(store);
			builder.Services.AddSingleton(store).AddSingleton(api).AddSingleton(chat);
			var app = builder.Build();
			app.Lifetime.ApplicationStarted.Register(() => store.Log("Replacement server listening on {0} ({1} memberships, {2} users, {3} countries)",
				string.Join(", ", app.Urls), store.Data.Memberships.Count, store.Data.Users.Count, store.Data.Countries.Count));

			// Each public instance method of WebApi that takes one Call and returns object becomes
			// an endpoint under its own name, matched regardless of case. For example,
			// /mobile/assistance/login/x would reach a method named Login with Path ["x"].
			var handlers = typeof(WebApi).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
				.Where(m => m.ReturnType == typeof(object) && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(Call))
				.ToDictionary(m => m.Name, m => m.CreateDelegate<Func<Call, object>>(api), StringComparer.OrdinalIgnoreCase);
			app.Map("/mobile/assistance/{name}/{**rest}", (HttpContext ctx, string name, string rest) =>
				handlers.TryGetValue(name, out var handler)
					? Handle(ctx, store, handler, rest?.Split('/', StringSplitOptions.RemoveEmptyEntries))
					: Handle(ctx, store, c => throw new Reply(404, "E0000022", "No endpoint " + name)));

			app.MapGet("/api/exp/agents", ctx => Handle(ctx, store, chat.Agents));
			app.MapPost("/api/exp/conversations", ctx => Handle(ctx, store, chat.Initiate));
			app.MapPut("/api/exp/conversations", ctx => Handle(ctx, store, chat.Connect));
			app.MapGet("/api/exp/conversations", ctx => Handle(ctx, store, chat.List));
			app.MapGet("/api/exp/conversations/{id}", (HttpContext ctx, string id) => Handle(ctx, store, chat.One, new[] { id }));
			app.MapPost("/api/exp/messages", ctx => Handle(ctx, store, chat.Send));
			app.MapGet("/api/exp/messages", ctx => Handle(ctx, store, chat.Poll));
			app.MapPost("/api/exp/file", ctx => Handle(ctx, store, chat.Upload));
			app.MapPost("/api/exp/surveys", ctx => Handle(ctx, store, chat.Survey));

			app.MapGet("/MasterPortal/default.aspx", (HttpContext ctx) => { lock (store.Lock) { return Guide.Page(store, ctx.Request.Query); } });
			return app;
		}

		/// <summary>Runs one handler under the store's lock and writes its reply (JSON, or text for a string).</summary>
		static async Task Handle(HttpContext ctx, Store store, Func<Call, object> handler, string[] path = null)
		{
			var request = ctx.Request;
			var auth = request.Headers.Authorization.ToString();
			var call = new Call
			{
				Store = store,
				Query = k => request.Query.TryGetValue(k, out var v) ? v.ToString() : null,
				Path = path ?? new string[0],
				Bearer = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && auth.Length > 7 ? auth.Substring(7).Trim() : null,
				BaseUrl = request.Scheme + "://" + request.Host,
				Headers = request.Headers
			};
			if (request.ContentType?.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) == true)
				call.Form = await request.ReadFormAsync();
			else
				call.Raw = await new StreamReader(request.Body).ReadToEndAsync();
			object body;
			try
			{
				// Request handlers, the guide page and the console thread all take store.Lock, so
				// shown code never changes the data from two threads at once.
				lock (store.Lock)
					body = handler(call);
			}
			catch (Reply r)
			{
				ctx.Response.StatusCode = r.Status;
				body = r.Body;
			}
			catch (JsonException x)
			{
				ctx.Response.StatusCode = 400;
				body = new Reply(400, "E0000003", "Request not readable: " + x.Message).Body;
			}
			if (body is string text)
			{
				ctx.Response.ContentType = "text/plain; charset=utf-8";
				await ctx.Response.WriteAsync(text);
			}
			else
			{
				ctx.Response.ContentType = "application/json; charset=utf-8";
				await ctx.Response.WriteAsync(JsonConvert.SerializeObject(body));
			}
		}
	}

	/// <summary>The country-guide pages the app opens in its web view; each ends with the link that closes it.</summary>
	public static class Guide
	{
		/// <summary>A country's sections in order, a country's own section replacing the general one of the same number.</summary>
		public static List<GuideSection> Sections(Store store, int countryId) =>
			store.Data.GuideSections.Where(s => s.CountryID == 0 || s.CountryID == countryId)
				.GroupBy(s => s.SectionID).Select(g => g.OrderByDescending(s => s.CountryID).First())
				.OrderBy(s => s.SectionID).ToList();

		/// <summary>default.aspx?membnum=M&amp;langid=L&amp;countryid=C[&amp;sectionid=S]: the overview, or one section.</summary>
		public static IResult Page(Store store, IQueryCollection q)
		{
			var org = store.Membership(q["membnum"]);
			int.TryParse(q["countryid"], out var countryId);
			var country = store.Country(countryId);
			if (org == null || !org.Active)
				return Results.Content(Html("Not available", "<p>This membership number is not recognised.</p>"), "text/html", Encoding.UTF8, 403);
			if (country == null)
				return Results.Content(Html("Not found", "<p>No guide for this country.</p>"), "text/html", Encoding.UTF8, 404);
			var sections = Sections(store, country.CountryID);
			var medical = Constants.GetMedicalSections();
			var security = Constants.GetSecuritySections();
			var travel = Constants.GetTravelSections();
			if (int.TryParse(q["sectionid"], out var sectionId))
				sections = sections.Where(s => s.SectionID == sectionId).ToList();
			else if (!string.IsNullOrEmpty(q["section"]))
			{
				// URLS.CountryGuide*URL: city is what no category holds.
				var category = q["section"].ToString() switch { "medical" => medical, "security" => security, "travel" => travel, _ => null };
				// Skip(1) drops the lowest-numbered section before filtering. With no matching
				// category name, only sections outside all three category lists remain.
				sections = sections.Skip(1).Where(s => category?.Contains(s.SectionID) ?? !medical.Concat(security).Concat(travel).Contains(s.SectionID)).ToList();
			}
			var body = string.Concat(sections.Select(s => string.Format("<h2 id=\"s{0}\">{1}</h2>{2}", s.SectionID, WebUtility.HtmlEncode(s.Title), (s.Body ?? "").Replace("{country}", WebUtility.HtmlEncode(country.CountryName)))));
			return Results.Content(Html(country.CountryName + " (" + org.Info.CompanyName + ")", body), "text/html", Encoding.UTF8);
		}

		static string Html(string title, string body) =>
			string.Format("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{0}</title></head><body><h1>{0}</h1>{1}<p><a href=\"isosassistance://countryguide\">Close</a></p></body></html>", WebUtility.HtmlEncode(title), body);
	}
}
