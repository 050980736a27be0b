/*
 * Records subscribe and unsubscribe events for a phone number against a service, and computes
 * subscriber counts and charging-day totals from them. createLog normalizes the phone, makes sure
 * a Subscriber row exists, and finds or creates the service-subscriber link. When the status
 * changes, it opens or closes a Subscription period before inserting the log entry. Each
 * Subscription holds a start, an optional end and a day count. The report methods count links and
 * periods for a service and sum the days, treating open periods as running up to a cutoff date.
 */
using CustomerSubscriptionDashBoard.Data;
using CustomerSubscriptionDashBoard.DTOs.LogDTOs;
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.GenericRepository;
using CustomerSubscriptionDashBoard.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace CustomerSubscriptionDashBoard.Services
{
    public class SubscriptionService : ISubscriptionService
    {
        private readonly IGenericRepository<Subscriber> subscriberRepo;
        private readonly IGenericRepository<Service> serviceRepo;
        private readonly IGenericRepository<ServiceSubscriberLog> logRepo;
        private readonly IGenericRepository<Subscription> subscriptionRepo;
        private readonly IGenericRepository<ChargingServiceLog> serviceLogRepo;

        private readonly ServiceSubscriberServices serSubService;

        /// <summary>
        /// Set once in the constructor, so every row written by one instance (subscribers, links,
        /// periods, updated_at) carries the moment that instance was built.
        /// </summary>
        private readonly DateTime now;

        public SubscriptionService(IGenericRepository<Subscriber> SubscriberRepo,
            IGenericRepository<Service> ServiceRepo,
            IGenericRepository<ServiceSubscriberLog> LogRepo,
            IGenericRepository<Subscription> SubscriptionRepo,
            ServiceSubscriberServices SerSubService,
            IGenericRepository<ChargingServiceLog> ServiceLogRepo)
        {
            subscriberRepo = SubscriberRepo;
            serviceRepo = ServiceRepo;
            logRepo = LogRepo;
            subscriptionRepo = SubscriptionRepo;
            serSubService = SerSubService;
            now = DateTime.Now;
            serviceLogRepo = ServiceLogRepo;
        }
        /// <summary>
        /// The phone is normalized first so the subscriber lookup and the link lookup both use the
        /// same 9-character form; a bad length throws before anything is written.
        /// </summary>
        public async Task createLog(CreateLogDTO logDTO)
        {
            logDTO.subscriberPhone = editPhone(logDTO.subscriberPhone);
            await AddSubscriber(logDTO.subscriberPhone);
            // Resolving the id may itself create the link and open or close a Subscription, so
            // those writes happen before the log row is inserted.
            int id = await GetServiceSubscriberId(logDTO);
            logRepo.Insert(logDTO.GetEntity(id));
            logRepo.Save();
        }

        /// <summary>
        /// GetByServiceId supplies the counts, then its subscriber list is replaced with the
        /// requested page. If no ChargingServiceLog rows match, todayCharging and monthCharging
        /// keep whatever GetByServiceId set.
        /// </summary>
        public async Task<ServicesSubscribeWithTotalsModel> SubscribersList(Guid id, int pageNumber)
        {
            var res = serSubService.GetByServiceId(id);
            res.serviceSubscribers = serSubService.GetByServiceId(id, pageNumber);
            res.service = serviceRepo.GetById(id);
            res.totalCharging = await TotalChargingDaysByService(id);
            // Rows are matched on the current UTC year, month and day. Only the first matching row
            // feeds todayCharging.
            List < ChargingServiceLog> todayLog = serviceLogRepo.GetAll(sl => sl.ServiceId == id
              && sl.Year == DateTime.UtcNow.Year && sl.Month == DateTime.UtcNow.Month && sl.Day == DateTime.UtcNow.Day).Value.ToList();
            if(todayLog.Count > 0)
            {
                res.todayCharging = todayLog[0].TotalCharging;
            }
            // The month figure sums every row for the current UTC year and month, including
            // today's.
            List <ChargingServiceLog> monthLog = serviceLogRepo.GetAll(sl => sl.ServiceId == id
              && sl.Year == DateTime.UtcNow.Year && sl.Month == DateTime.UtcNow.Month).Value.ToList();
            if (monthLog.Count > 0)
            {
                res.monthCharging = monthLog.Sum(sl => sl.TotalCharging);
            }
            return res;
        }

        public async Task<ServicesUnSubscribersModel> ServiceUnSubscribersInfoByDate(Guid id, DateTime date)
        {
            ServicesUnSubscribersModel res= new ServicesUnSubscribersModel();
            res.service = serviceRepo.GetById(id);
            var unsubscribers= serSubService.GetAllUnsubByDate(id, date);
            res.serviceUnSubscribers = unsubscribers;
            res.total = unsubscribers.Count();
            res.selectedDate = date;
            return res;
        }

        public async Task<List<ServicesSubscribeWithTotalsModel>> TotalServicesSubscribers()
        {
            List<ServicesSubscribeWithTotalsModel> res = new List<ServicesSubscribeWithTotalsModel>();
            // Services are grouped by company and, within a company, listed oldest first.
            var serviceList = serviceRepo.GetAll().Value.OrderBy(service=>service.company).ThenBy(service=>service.CreatedDate).ToList();
            foreach(Service i in serviceList)
            {
                ServicesSubscribeWithTotalsModel serviceTotal = serSubService.GetByServiceId(i.Id);
                serviceTotal.service = i;
                res.Add(serviceTotal);
            }
            return res;
        }

        public async Task<ServicesSubscribeWithTotalsModel> ServiceSubscribersInfoByDate(Guid id, DateTime date)
        {
            ServicesSubscribeWithTotalsModel serviceTotal = new ServicesSubscribeWithTotalsModel();
            serviceTotal.service = serviceRepo.GetById(id);
            serviceTotal.total= serSubService.GetAllUntilDate(id,date).Count();
            // A period counts as active on the date when its link existed by then, it started on
            // or before the date, and it is still open or ends on or after the date.
            var subscribers = subscriptionRepo.GetAll(s =>  s.serviceSubscriber.ServiceId == id &&  s.serviceSubscriber.created_at.Date <= date.Date
                                                       && s.start.Date <= date.Date  && (s.end == null || s.end.Value.Date >= date.Date)
                                                       , null, ["serviceSubscriber"]).Value.ToList();
            serviceTotal.subscribers = subscribers.Count();
            // UnSubscriber is computed from the raw period count, before subscribers is reassigned
            // further down to the number of distinct links.
            serviceTotal.UnSubscriber = serviceTotal.total - serviceTotal.subscribers;
            // Distinct links that had a period end on the given date, so a link with two periods
            // ending that day counts once.
            serviceTotal.todayUnSubscriber = subscriptionRepo.GetAll(s => s.serviceSubscriber.ServiceId == id
                                                       && s.serviceSubscriber.created_at.Date <= date.Date
                                                       && s.end.Value.Date == date.Date, null, ["serviceSubscriber"]).Value
                                                       .Select(s => s.serviceSubscriber).Distinct().OrderBy(s=>s.Id).ToList().Count();
            serviceTotal.todaySubscribers = subscriptionRepo.GetAll(s => s.serviceSubscriber.ServiceId == id
                                                       && s.serviceSubscriber.created_at.Date <= date.Date
                                                       && s.start.Date == date.Date, null, ["serviceSubscriber"]).Value.ToList().Count();
            serviceTotal.subscribers = subscribers.Select(s => s.serviceSubscriber).Distinct().OrderBy(s => s.Id).ToList().Count();
            // Active periods that are still open or end after the date are clipped to end on the
            // date. Their days are recounted inclusively, so a start on day 3 with a cutoff of day
            // 5 gives 3. This method does not call Save.
            var chargingSubscribers = subscribers.Where(s => s.end == null || s.end.Value.Date > date.Date).ToList();
            foreach (var i in chargingSubscribers)
            {
                // Removing and re-adding only moves the item within the list; the object itself is
                // changed in place.
                subscribers.Remove(i); 
                i.end = date.Date;
                i.days = (i.end.Value.Date - i.start.Date).TotalDays + 1;
                subscribers.Add(i);
            }
            serviceTotal.totalCharging = (double)subscribers.Sum(s => s.days);

            return serviceTotal;
        }
        /// <summary>
        /// A new link gets a Subscription only when the incoming status is subscribed. An existing
        /// link goes through the status-change check instead. The link is read again at the end to
        /// return its Id.
        /// </summary>
        private async Task<int> GetServiceSubscriberId(CreateLogDTO logDTO)
        {
            var entity = serSubService.GetByLogDTO(logDTO);
            if(entity == null)
            {
                entity = serSubService.create(logDTO,now);
                if(logDTO.status)
                {
                   startSubscription(entity);
                }
               
            }
            else
            {
               EditSubscriberStatus(entity, logDTO.status);
            }
            return serSubService.GetByLogDTO(logDTO).Id;
        }

        private async Task AddSubscriber(string phone)
        {
            // The phone number is the Subscriber key, so an insert happens only the first time a
            // number appears.
            if(subscriberRepo.GetById(phone) == null)
            {
                subscriberRepo.Insert(new Subscriber { phone = phone , create_at=now });
                subscriberRepo.Save();
            }
        }

        private void EditSubscriberStatus(ServiceSubscriber entity, bool status)
        {
            // Nothing happens when the status is unchanged, so repeated logs with the same status
            // do not open or close extra periods.
            if(entity.IsSubscribed != status)
            {
                entity.IsSubscribed = status;
                entity.updated_at = now;
                serSubService.update(entity);
                if(status)
                {
                    startSubscription(entity);
                }
                if(!status)
                {
                    endSubscription(entity);
                }
            }
        }

        private void startSubscription(ServiceSubscriber serviceSubscriber)
        {
            // The new period has no end and no days; endSubscription or the reports fill those in.
            Subscription subscription = new Subscription { serviceSubscriber = serviceSubscriber, start = now };
            subscriptionRepo.Insert(subscription);
            subscriptionRepo.Save();
        }

        private void endSubscription(ServiceSubscriber serviceSubscriber)
        {
            // Closes the first open period for this link; if none is open, nothing is changed.
            var subscription = subscriptionRepo.GetAll(sub => sub.serviceSubscriber.Id == serviceSubscriber.Id
                                                   && sub.end == null,null
                                                   , ["serviceSubscriber"]).Value.FirstOrDefault();
            if(subscription != null)
            {
                subscription.end = now;
                // Days count both ends: a start on day 3 and an end on day 5 gives 3, and a
                // same-day end gives 1.
                subscription.days =(subscription.end.Value.Date - subscription.start.Date).TotalDays + 1;
                subscriptionRepo.Update(subscription);
                subscriptionRepo.Save();
            }
        }
        /// <summary>
        /// Sums days over every Subscription. Open periods are counted up to today in memory,
        /// without saving.
        /// </summary>
        public async Task<double> TotalChargingDays()
        {
            try
            {
                var subscribers = subscriptionRepo.GetAll().Value.ToList();
                foreach (Subscription sub in subscribers)
                {
                    if (sub.end == null)
                    {
                        sub.end = DateTime.Now;
                        sub.days = (sub.end.Value.Date - sub.start.Date).TotalDays + 1;
                    }
                }
                return (double)subscribers.Sum(s => s.days);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a ValidationException that carries only the original
                // message.
                throw new ValidationException(ex.Message);
            }
        }

        public async Task<double> TotalChargingDaysByService(Guid id)
        {
            try
            {
                var subscribers = subscriptionRepo.GetAll(sub =>sub.serviceSubscriber.ServiceId == id, null, ["serviceSubscriber"]).Value.ToList();
                // Only open periods get an end and a day count here; closed periods keep the days
                // stored when they were closed.
                foreach (Subscription sub in subscribers.Where(sub => sub.end == null))
                {
                    
                        sub.end = DateTime.Now;
                        sub.days = (sub.end.Value.Date - sub.start.Date).TotalDays + 1;
                    
                }
                return (double)subscribers.Sum(s => s.days);
            }
            catch (Exception ex)
            {
                throw new ValidationException(ex.Message);
            }
        }

        private string editPhone(string phone)
        {
            // Accepted lengths are 9 (kept as is), 10 (first character dropped) and 12 (first
            // three characters dropped), so every accepted number leaves as 9 characters. Lengths
            // of 11, under 9 or over 12 throw.
            if (phone.Length == 11 || phone.Length > 12 || phone.Length < 9) { throw new ValidationException("Wrong Number"); }
            else if (phone.Length == 12) { return phone.Substring(3); }
            else if (phone.Length == 10) { return phone.Substring(1); }
            else return phone;
            
        }

        /// <summary>
        /// Counts come only from the collections passed in. UnSubscriber is taken from each link's
        /// IsSubscribed flag rather than from the periods, and todayUnSubscriber counts only
        /// periods with an end on the given date.
        /// </summary>
        public ServicesSubscribeWithTotalsModel countingBysubscriptions(IEnumerable<ServiceSubscriber> serviceSubscribers,List<Subscription> subscriptions,DateTime date)
        {
            return new ServicesSubscribeWithTotalsModel
            {
                total = serviceSubscribers.Count(),
                subscribers = subscriptions.Where(s => s.end == null|| s.end.Value.Date > date.Date).Count(),
                todaySubscribers = subscriptions.Where(s => s.start.Date == date.Date).Count(),
                todayUnSubscriber = subscriptions.Where(s => s.end.HasValue && s.end.Value.Date == date.Date).Count(),
                UnSubscriber = serviceSubscribers.Where(ss => ss.IsSubscribed == false).Count()
            };
        }
    }
}
