/*
 * Holds the data for one menu entry: a title plus an optional icon file name, and a command, an
 * integer tag or a page to open. Each constructor sets the title and one or two of the other
 * properties. Anything not passed in keeps its default, null or 0, so code that reads an entry
 * must check which of these values is actually set.
 */
using Xamarin.Forms;

namespace AssistanceApp
{
	/// <summary>
	/// DESCRIPTION: 
	/// This is the MenuItem class
	/// </summary>
	public class MenuItem
	{
		public MenuItem() { }

		public MenuItem(string title, int menuTag)
		{
			Title = title;
			MenuTag = menuTag;
		}

		public MenuItem(string title, Command menuCommand)
		{
			Title = title;
			MenuCommand = menuCommand;
		}

		public MenuItem(string title, string iconFileName, Command menuCommand)
		{
			Title = title;
			IconFilename = iconFileName;
			MenuCommand = menuCommand;
		}

		public MenuItem(string title, ContentPage pageToNavigateTo)
		{
			Title = title;
			PageToNavigateTo = pageToNavigateTo;
		}
	
		public MenuItem(string title, string iconFileName, int menuTag)
		{
			Title = title;
			IconFilename = iconFileName;
			MenuTag = menuTag;
		}
		
		public string Title { get; set; }

		/// <summary>
		/// No constructor sets this property, so it stays null unless a caller assigns it
		/// afterwards.
		/// </summary>
		public string Descriptin { get; set; }

		public string IconFilename { get; set; }

		public Command MenuCommand { get; set; }

		public int MenuTag { get; set; }

		public ContentPage PageToNavigateTo { get; set; } 
	}
}
