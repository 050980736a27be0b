/*
 * Entity Framework Core context for the dashboard database. It derives from the Identity context
 * for User, so the Identity tables live in the same database, and it exposes one DbSet per table.
 * OnModelCreating sets three relationships by hand, with their foreign keys and delete behaviour.
 */
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.Models;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace CustomerSubscriptionDashBoard.Data
{
    /// <summary>
    /// The dashboard's database: Identity users plus every table the controllers and services use.
    /// </summary>
    public class DBcontext : IdentityDbContext<User>
    {
        public DBcontext(DbContextOptions<DBcontext> options) : base(options) { }

        public DbSet<Service> Services { get; set; }
        public DbSet<Subscriber> Subscribers { get; set; }
        public DbSet<ServiceSubscriber> ServiceSubscribers { get; set; }
        public DbSet<ServiceSubscriberLog> ServiceSubscriberLogs { get; set; }
        public DbSet<Subscription> Subscriptions { get; set; }
        public DbSet<ChargingServiceLog> chargingServiceLogs { get; set; }
        public DbSet<AdCompany> AdCompany { get; set; }
        public DbSet<AdCompanyClick> AdCompanyClicks { get; set; }
        public DbSet<AdClickReport> AdClickReports { get; set; }
        public DbSet<RenravelPushNotifyModel> RenravelPushNotifyModels { get; set; }
        public DbSet<RenravelServiceReport> RenravelServiceReports { get; set; }
        public DbSet<LandingPage> LandingPage { get; set; }
        public DbSet<LandingPageLog> LandingPageLogs { get; set; }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            // Runs first so the Identity tables and keys are configured before the relationships
            // below are added.
            base.OnModelCreating(builder);
            // A ServiceSubscriber points at its Subscriber through subscriberPhone, not a
            // conventional id key; WithMany() gives Subscriber no collection back.
            builder.Entity<ServiceSubscriber>().HasOne(ss => ss.subscriber).WithMany().HasForeignKey(ss => ss.subscriberPhone);
            // Deleting a Service keeps its ad clicks and sets their serviceId to null.
            builder.Entity<AdCompanyClick>().HasOne(c => c.Service).WithMany().HasForeignKey(c => c.serviceId).OnDelete(DeleteBehavior.SetNull);
            // Deleting a ServiceSubscriber also deletes the Subscriptions that point at it.
            builder.Entity<Subscription>().HasOne(s => s.serviceSubscriber).WithMany().OnDelete(DeleteBehavior.Cascade);
        }
    }
}
