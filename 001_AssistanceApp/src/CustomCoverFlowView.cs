/*
 * Adds two features to CoverFlowView. One is an ItemsSource property stored in
 * CardsView.ItemsSourceProperty. The other is a Clicked event that routes taps from a single
 * TapGestureRecognizer into a private click delegate. Subscribing adds that recognizer only when
 * it is not already attached. Unsubscribing removes the handler and clears every gesture
 * recognizer on the view. DoClick raises click directly, outside any tap.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PanCardView;
using PanCardView.EventArgs;
using PanCardView.Extensions;
using PanCardView.Processors;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace AssistanceApp
{
    public class CustomCoverFlowView : CoverFlowView
    {
        private event EventHandler click;

        private TapGestureRecognizer tapRecognizer;

        public CustomCoverFlowView()
        {
        }

        public IEnumerable ItemsSource
        {
            get
            {
                return GetValue(CardsView.ItemsSourceProperty) as IEnumerable;
            }

            set
            {
                SetValue(CardsView.ItemsSourceProperty, value);
            }
        }

		public void DoClick(){
			// Invokes click without a null check, so it needs at least one Clicked subscriber.
			click(this, null);
		}

		public new event EventHandler Clicked
        {

            add
            {
					lock (this)
					{ 
						click += value;

						// Checking Contains as well as null lets a later subscription attach a
						// fresh recognizer after remove has cleared them.
						if (tapRecognizer != null && GestureRecognizers.Contains(tapRecognizer))
						{
							return;
						}
						var tap = new TapGestureRecognizer();
						tap.Tapped += (s, e) => {
							if (click != null)
							{
								click(s, e);
							}
						};
						// A single recognizer serves every subscription on the view.
						GestureRecognizers.Add(tap);
						tapRecognizer = tap;
					
					}
			}

            remove
            {
					lock (this)
					{
                        click -= value;
						GestureRecognizers.Clear();
					}
            }
        }
    }
}
