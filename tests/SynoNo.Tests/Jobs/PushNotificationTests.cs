using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using Xunit;

namespace SynoNo.Tests.Jobs
{
    public class PushNotificationTests
    {
        [Fact]
        public async Task TokenRefresh_SubscribesAll_AndANotificationShowsNoAlertOnAndroid()
        {
            await using var phone = await Phone.StartAsync();
            await phone.WaitForPage<Pages.Organisation.FindOrganisation>();
            var push = (FirebasePushNotificationImplementation) CrossFirebasePushNotification.Current;
            Assert.Empty(push.SubscribedTopics);

            await push.RegisterForPushNotifications();
            Assert.Equal(new[] { "All" }, push.SubscribedTopics);

            push.ReceiveNotification(new Dictionary<string, object> { ["aps.alert.title"] = "Match day", ["aps.alert.body"] = "Kick-off at 3" });
            await Task.Delay(200);
            Assert.Empty(phone.Dialogs);
        }
    }
}
