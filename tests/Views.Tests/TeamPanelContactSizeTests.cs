/*
 * Checks the item size that TeamPanelContactSizeConverter computes from a team's display options
 * and the panel's dock side. The test builds a client model on a localhost connector and answers
 * every GetModelCallbackMessage on the default Messenger with it. It then feeds the converter a
 * tuple of the team and an empty item collection, plus a Dock value. The registration is removed
 * in finally so the shared messenger stops handing out this model.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Converters;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace Views.Tests
{
    /// <summary>
    /// The size of a team's contact items in the team panel, with the model the view controller hands out.
    /// </summary>
    public class TeamPanelContactSizeTests
    {
        [Fact]
        public void Only_a_team_shown_bigger_keeps_the_normal_width_when_docked_top_or_bottom()
        {
            ATWeakEventManagerServices.UseWPFImplementation = false;
            var unity = ATClientConnector.CreateWithCustomLogin(new ATClientConnectorWithCustomLoginParam(typeof(IATServiceBaseContract)) { ServerHost = "localhost" }).Unity;
            var model = new XPhoneClient(unity, XPComponentType.Main, XPComponentFlags.Default_Commander);
            var recipient = new object();
            Messenger.Default.Register<GetModelCallbackMessage>(recipient, a_m => a_m.CallBack(model));
            try
            {
                var team = new CLSGroup(Guid.NewGuid(), "Sales");
                var value = Tuple.Create(team, new ATReadOnlyObservableCollection<XPTeamItem>());
                // The tuple and the dock side are the converter's two input values, and the result
                // is boxed as a Size.
                Func<Dock, object> size = a_dock => new TeamPanelContactSizeConverter().Convert(new object[] { value, a_dock }, typeof(Size), null, CultureInfo.InvariantCulture);

                // A default team is narrower at the top than at the side.
                Assert.Equal(new Size(180, 40), size(Dock.Top));
                Assert.Equal(new Size(200, 40), size(Dock.Left));

                // Bigger at the bottom gives the 200 width that a default team gets only at the
                // side.
                team.TeamDisplayOptions = CLSDisplayOptions.Bigger;
                Assert.Equal(new Size(200, 40), size(Dock.Bottom));

                team.TeamDisplayOptions = CLSDisplayOptions.OneLine;
                // OneLine keeps the 180 top width but lowers the height from 40 to 23.
                Assert.Equal(new Size(180, 23), size(Dock.Top));
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }
        }
    }
}
