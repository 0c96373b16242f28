/*
 * Runs three Dragonfly helpers and checks their results: a vertical xLegend's item widths inside
 * the running game, xTools.RemoveEventSubscribers on a handler of two delegates, and the query
 * string that xWebService builds. The legend test changes xCore's assets, so the class joins the
 * xCore collection, whose tests xUnit runs one at a time.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Web;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace XtremeJoyride.Tests.Dragonfly
{
    // The Droid library's helpers: the legend and its menu items (in the running game), xTools and xWebService.
    [Collection("xCore")]
    public class DragonflyDroidLibTests
    {
        [Fact]
        public void AVerticalLegendKeepsItsItemsAsWideAsItsWidestCaption()
        {
            // Runs on the game's thread and returns the widths to assert afterwards. The font is
            // removed in finally so no later test sees it.
            float[] widths = TestGame.Run(() =>
            {
                // the menu items' font, here one of the game's own
                xCore.CoreAssets.Add("x_arial_12", xCore.CoreContent.Load<SpriteFont>("Common/Fonts/mainfont_18"));
                try
                {
                    xLegend legend = new xLegend(10, 5) { Orientation = xOrientation.Vertical };
                    xMenuItem distance = new xMenuItem("Total Distance");
                    xMenuItem cash = new xMenuItem("Cash");
                    legend.Add(distance);
                    legend.Add(cash);
                    // Taken right after adding. The asserts check that setting Position leaves
                    // this width unchanged and that Cash is widened to Total Distance's width.
                    float width = distance.Dimensions.X;

                    legend.Position = new Vector2(100, 100);

                    return new[] { width, distance.Dimensions.X, cash.Dimensions.X };
                }
                finally
                {
                    xCore.CoreAssets.Remove("x_arial_12");
                }
            });

            Assert.Equal(widths[0], widths[1]);
            Assert.Equal(widths[0], widths[2]);
        }

        [Fact]
        public void RemoveEventSubscribersLeavesTheHandlerWithNone()
        {
            EventHandler handler = delegate { };
            handler += delegate { };

            xTools.RemoveEventSubscribers(ref handler);

            Assert.Null(handler);
        }

        [Fact]
        public void AWebRequestCarriesItsValuesAsGiven()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German formats 2.5 as "2,5", so the expected "2.5" shows the float is written
            // regardless of culture. The culture is restored in finally.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                xWebService web = new xWebService();
                web.BeginRequest("http://127.0.0.1:9/score");
                // The &, = and + must be escaped, or the parsed query would split or alter the
                // value.
                web.AddParam("nickname", "Jo & Co = 1+1");
                web.AddParam("speed", 2.5f);

                // The sent address is read from the HttpWebRequest that SendRequest's result
                // carries as its AsyncState.
                Uri sent = ((HttpWebRequest)web.SendRequest().AsyncState).RequestUri;

                NameValueCollection query = HttpUtility.ParseQueryString(sent.Query);
                Assert.Equal("Jo & Co = 1+1", query["nickname"]);
                Assert.Equal("2.5", query["speed"]);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
