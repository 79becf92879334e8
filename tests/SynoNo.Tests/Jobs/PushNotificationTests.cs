/*
 * Starts the phone with the permissions step still to do and accepts it. It then checks that this
 * step gave the push plugin a new token and subscribed it to the single topic All. A notification
 * that arrives afterwards must raise no dialog.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using Xunit;

namespace SynoNo.Tests.Jobs
{
    public class PushNotificationTests
    {
        [Fact]
        public async Task FirstStart_RegistersAndSubscribesAll_AndANotificationShowsNoAlertOnAndroid()
        {
            var push = (FirebasePushNotificationImplementation) CrossFirebasePushNotification.Current;
            string earlierToken = null;
            await using var phone = await Phone.StartAsync(permissionsDone: false, beforeLaunch: _ => earlierToken = push.Token);
            Phone.Tap(phone.Shown, "Ok, got it");
            await phone.WaitForPage<Pages.Organisation.FindOrganisation>();

            Assert.NotEqual(earlierToken, push.Token); // the permissions step registered the phone
            Assert.Equal(new[] { "All" }, push.SubscribedTopics);

            push.ReceiveNotification(new Dictionary<string, object> { ["aps.alert.title"] = "Match day", ["aps.alert.body"] = "Kick-off at 3" });
            // The notification is handled asynchronously, so the test waits a short while before
            // checking that no dialog appeared.
            await Task.Delay(200);
            Assert.Empty(phone.Dialogs);
        }
    }
}
