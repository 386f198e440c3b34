/*
 * Extends the PanCardView carousel with an ItemsSource property that reads and writes
 * CardsView.ItemsSourceProperty directly. It also adds SwipedLeft and SwipedRight events, which
 * fire only when RaiseSwipedLeft or RaiseSwipedRight is called. The prelogin welcome page listens
 * to these events on Android to move between pages.
 */
using System;
using System.Collections;
using PanCardView;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class CustomCarouselView : PanCardView.CarouselView
    {
        public CustomCarouselView()
        {
        }

        #region Methods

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
        #endregion

        #region Events
        public event EventHandler SwipedLeft;
        public event EventHandler SwipedRight;
        #endregion

        #region EventHandlers
        public void RaiseSwipedLeft()
        {
            // Nothing happens when no handler is attached.
            if (SwipedLeft != null)
            {
                SwipedLeft(this, new EventArgs());
            }
        }

        public void RaiseSwipedRight()
        {
            if (SwipedRight != null)
            {
                SwipedRight(this, new EventArgs());
            }
        }
        #endregion

    }
}
