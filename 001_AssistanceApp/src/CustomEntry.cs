/*
 * Entry subclass adding nothing, giving a separately targetable control type.
 */
using Xamarin.Forms;

namespace AssistanceApp
{
	public class CustomEntry : Entry
    {
        public CustomEntry() 
        {
             
        }

    }
}
