// Stand-in for 001's ApplicationBadgeDroid (the launcher icon's badge): the count is printed; zero or less clears it.
using System;
using Velvivio.Toolkit.UserMessage.ApplicationBadge;

namespace Velvivio.Host.Services
{
    public class ApplicationBadgeHost : IApplicationBadgeService
    {
        public void SetBadge(int badgeNumber) => Console.WriteLine(badgeNumber <= 0 ? "[badge] cleared" : $"[badge] {badgeNumber}");
    }
}
