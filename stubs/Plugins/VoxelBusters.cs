// Stand-in for the VoxelBusters native plugins (billing, game services, local notifications).
// Billing answers unpaid: the configured products come back with none owned, a purchase fails
// and a restore finds nothing. Only a test's own call (Billing.AnswerPaidForTest) makes it answer
// paid: a purchase then goes through, a restore finds the configured products, and what was bought
// or restored is owned from then on. Game services sign in a local player, keep achievement progress and leaderboard scores
// and print them when their screens are shown. Notifications are kept, cancelled and printed.
// Answers arrive in the next frame, as the native side answers later.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VoxelBusters.Utility
{
    public static class StringExtensions
    {
        public static string GetPrintableString(this string s) { return s ?? "NULL"; }
    }
}

namespace VoxelBusters.NativePlugins
{
    public static class NPBinding
    {
        public static readonly Billing Billing = new Billing();
        public static readonly GameServices GameServices = new GameServices();
        public static readonly NotificationService NotificationService = new NotificationService();
    }

    /// <summary>The plugin's settings asset: the products the host configures.</summary>
    public static class NPSettings
    {
        public static readonly BillingSettings Billing = new BillingSettings();
    }

    public class BillingSettings
    {
        public BillingProduct[] Products = new BillingProduct[0];
    }

    public class BillingProduct
    {
        public string Name, ProductIdentifier;
        public override string ToString() { return string.Format("[BillingProduct: Name={0}, ProductIdentifier={1}]", Name, ProductIdentifier); }
    }

    public enum eBillingTransactionState { PURCHASED, FAILED, RESTORED }

    public enum eBillingTransactionVerificationState { SUCCESS, FAILED }

    public class BillingTransaction
    {
        public string ProductIdentifier, TransactionIdentifier, TransactionReceipt, Error;
        public DateTime TransactionDateUTC, TransactionDateLocal;
        public eBillingTransactionState TransactionState;
        public eBillingTransactionVerificationState VerificationState;
    }

    public class Billing
    {
        public delegate void RequestForBillingProductsCompletion(BillingProduct[] _products, string _error);
        public delegate void BuyProductCompletion(BillingTransaction _transaction);
        public delegate void RestorePurchasesCompletion(BillingTransaction[] _transactions, string _error);

        public static event RequestForBillingProductsCompletion DidFinishRequestForBillingProductsEvent;
        public static event BuyProductCompletion DidFinishProductPurchaseEvent;
        public static event RestorePurchasesCompletion DidFinishRestoringPurchasesEvent;

        static bool paid;
        static readonly HashSet<string> owned = new HashSet<string>();

        /// <summary>For tests only: the store answers paid (purchases go through, restores find the
        /// configured products).</summary>
        public static void AnswerPaidForTest(bool answerPaid) { paid = answerPaid; }

        public void RequestForBillingProducts(BillingProduct[] products)
        {
            Engine.Post(() => { if (DidFinishRequestForBillingProductsEvent != null) DidFinishRequestForBillingProductsEvent(products, null); });
        }

        public bool IsProductPurchased(BillingProduct product) { return product != null && owned.Contains(product.ProductIdentifier); }

        public void BuyProduct(BillingProduct product)
        {
            BillingTransaction t = Transaction(product.ProductIdentifier, paid ? eBillingTransactionState.PURCHASED : eBillingTransactionState.FAILED);
            Console.WriteLine("store: purchase " + product.ProductIdentifier + (paid ? " bought" : " failed"));
            if (paid) owned.Add(product.ProductIdentifier);
            Engine.Post(() => { if (DidFinishProductPurchaseEvent != null) DidFinishProductPurchaseEvent(t); });
        }

        public void RestorePurchases()
        {
            BillingTransaction[] found = paid ? NPSettings.Billing.Products.Select(p => Transaction(p.ProductIdentifier, eBillingTransactionState.RESTORED)).ToArray() : new BillingTransaction[0];
            Console.WriteLine("store: restore found " + found.Length);
            owned.UnionWith(found.Select(t => t.ProductIdentifier));
            Engine.Post(() => { if (DidFinishRestoringPurchasesEvent != null) DidFinishRestoringPurchasesEvent(found, null); });
        }

        static BillingTransaction Transaction(string id, eBillingTransactionState state)
        {
            bool ok = state != eBillingTransactionState.FAILED;
            return new BillingTransaction
            {
                ProductIdentifier = id,
                TransactionState = state,
                VerificationState = ok ? eBillingTransactionVerificationState.SUCCESS : eBillingTransactionVerificationState.FAILED,
                TransactionDateUTC = DateTime.UtcNow,
                TransactionDateLocal = DateTime.Now,
                TransactionIdentifier = ok ? Guid.NewGuid().ToString() : null,
                Error = ok ? null : "The purchase was not completed."
            };
        }
    }

    public enum eLeaderboardTimeScope { ALL_TIME }

    public class Achievement
    {
        public string GlobalIdentifier;
        public double PercentageCompleted;
        public bool Completed { get { return PercentageCompleted >= 100; } }
        public override string ToString() { return string.Format("[Achievement: {0} {1}%]", GlobalIdentifier, PercentageCompleted); }
    }

    public class Leaderboard
    {
        public int MaxResults;
    }

    public class LocalUser
    {
        public bool IsAuthenticated { get; private set; }
        /// <summary>
        /// Sign-in always succeeds in the next frame, unlike the native plugin, where the platform
        /// can refuse it.
        /// </summary>
        public void Authenticate(Action<bool, string> onCompletion)
        {
            Engine.Post(() => { IsAuthenticated = true; Console.WriteLine("game services: signed in " + this); onCompletion(true, null); });
        }
        public override string ToString() { return "[LocalUser: Player]"; }
    }

    public class GameServices
    {
        public readonly LocalUser LocalUser = new LocalUser();
        /// <summary>Steps to complete each achievement, as the plugin's settings asset gave them;
        /// the host configures them.</summary>
        public readonly Dictionary<string, int> AchievementSteps = new Dictionary<string, int>();
        readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        /// <summary>
        /// Always true here, while the plugin reports whether the platform's game service can be
        /// used.
        /// </summary>
        public bool IsAvailable() { return true; }

        public void LoadAchievements(Action<Achievement[], string> onCompletion)
        {
            Achievement[] list = progress.Select(p => new Achievement { GlobalIdentifier = p.Key, PercentageCompleted = p.Value }).ToArray();
            Engine.Post(() => onCompletion(list, null));
        }

        public int GetNoOfStepsForCompletingAchievement(string globalID)
        {
            int steps;
            return AchievementSteps.TryGetValue(globalID, out steps) ? steps : 1;
        }

        public void ReportProgressWithGlobalID(string globalID, double percentage, Action<bool, string> onCompletion)
        {
            progress[globalID] = Math.Min(100, percentage);
            Console.WriteLine(string.Format("achievement: {0} {1:0.#}%", globalID, progress[globalID]));
            Engine.Post(() => onCompletion(true, null));
        }

        /// <summary>
        /// The id is ignored and the leaderboard is not bound to it.
        /// </summary>
        public Leaderboard CreateLeaderboardWithGlobalID(string globalID) { return new Leaderboard(); }

        public void ReportScoreWithGlobalID(string globalID, long score, Action<bool, string> onCompletion)
        {
            long best;
            if (!scores.TryGetValue(globalID, out best) || score > best) scores[globalID] = score;
            Console.WriteLine(string.Format("leaderboard: {0} reported {1}", globalID, score));
            Engine.Post(() => onCompletion(true, null));
        }

        public void ShowLeaderboardUIWithGlobalID(string globalID, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
        {
            long best;
            Console.WriteLine("leaderboard screen: " + globalID + " best " + (scores.TryGetValue(globalID, out best) ? best.ToString() : "none"));
            Engine.Post(() => onCompletion(null));
        }

        public void ShowAchievementsUI(Action<string> onCompletion)
        {
            Console.WriteLine("achievements screen: " + (progress.Count == 0 ? "none" : string.Join(", ", progress.Select(p => string.Format("{0} {1:0.#}%", p.Key, p.Value)))));
            Engine.Post(() => onCompletion(null));
        }
    }

    [Flags]
    public enum NotificationType { Alert = 1, Badge = 2, Sound = 4 }

    public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }

    public class CrossPlatformNotification
    {
        public class iOSSpecificProperties { public bool HasAction; public string AlertAction; }
        public class AndroidSpecificProperties { public string ContentTitle, TickerText, LargeIcon; }

        public string AlertBody, SoundName;
        public DateTime FireDate;
        public eNotificationRepeatInterval RepeatInterval;
        public IDictionary UserInfo;
        public iOSSpecificProperties iOSProperties;
        public AndroidSpecificProperties AndroidProperties;
    }

    public class NotificationService
    {
        readonly List<CrossPlatformNotification> scheduled = new List<CrossPlatformNotification>();

        /// <summary>
        /// The body is empty, so nothing is registered with the operating system and no permission
        /// is asked for.
        /// </summary>
        public void RegisterNotificationTypes(NotificationType types) { }

        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            scheduled.Add(notification);
            Console.WriteLine(string.Format("notification: scheduled \"{0}\" at {1:yyyy-MM-dd HH:mm:ss} every {2}", notification.AlertBody, notification.FireDate, notification.RepeatInterval));
            return scheduled.Count.ToString();
        }

        public void CancelAllLocalNotification()
        {
            scheduled.Clear();
            Console.WriteLine("notification: all cancelled");
        }
    }
}
