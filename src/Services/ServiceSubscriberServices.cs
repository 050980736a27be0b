/*
 * Stores, reads and counts the rows that link subscribers to services. create builds a row from a
 * log DTO for a given date and saves it, and update saves changes to an existing row. The readers
 * filter rows by service, phone, creation date or unsubscription date, some with paging. counting
 * turns any set of rows into totals of subscribed and unsubscribed rows and of today's changes.
 */
using CustomerSubscriptionDashBoard.DTOs.LogDTOs;
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.GenericRepository;
using CustomerSubscriptionDashBoard.Models;

namespace CustomerSubscriptionDashBoard.Services
{
    public class ServiceSubscriberServices
    {
        private readonly IGenericRepository<ServiceSubscriber> serviceSubscriberRepo;

        public ServiceSubscriberServices(IGenericRepository<ServiceSubscriber> Repo)
        {
            this.serviceSubscriberRepo = Repo;
        }

        /// <summary>
        /// Fields come from the DTO through GetServiceSubscriber with the given date; the row is
        /// saved at once, so the returned entity is already stored.
        /// </summary>
        public ServiceSubscriber create(CreateLogDTO logDTO,DateTime date)
        {
            var newEntity = logDTO.GetServiceSubscriber(date);
            serviceSubscriberRepo.Insert(newEntity);
            serviceSubscriberRepo.Save();
            return newEntity;

        }


        public void update(ServiceSubscriber entity)
        {
            
            serviceSubscriberRepo.Update(entity);
            serviceSubscriberRepo.Save();
            
        }

        public async Task<IEnumerable<serSubscriberModel>> GetAllasModel()
        {
            // Includes each row's service, which the ordering by company and name and the model
            // mapping both read.
            var subs = serviceSubscriberRepo.GetAll(null,null,new string[] {"service" }).Value.OrderBy(ss => ss.service.company).ThenBy(ss=>ss.service.Name).ThenBy(ss => ss.created_at).ToList();
            return subs.Select(serSubscriberModel.GetDTO);
        }


        /// <summary>
        /// Rows of one service created on or before the date's calendar day; time of day is ignored
        /// on both sides.
        /// </summary>
        public IEnumerable<ServiceSubscriber> GetAllUntilDate(Guid id, DateTime date)
        {
           return serviceSubscriberRepo.GetAll(ss => ss.created_at.Date <= date.Date
           && ss.ServiceId == id,null,new string[] { "service"}).Value.OrderBy(ss => ss.service.company).ThenBy(ss => ss.service).ThenBy(ss => ss.created_at).ToList();
        }

        /// <summary>
        /// Treats updated_at as the unsubscription time: rows no longer subscribed whose last
        /// update fell on that day.
        /// </summary>
        public IEnumerable<ServiceSubscriber> GetAllUnsubByDate(Guid id, DateTime date)
        {
            return serviceSubscriberRepo.GetAll(ss => ss.updated_at.Date == date.Date && ss.ServiceId == id && ss.IsSubscribed == false, null, new string[] { "service" }).Value
                .OrderBy(ss => ss.updated_at).ToList();
        }

        public ServicesSubscribeWithTotalsModel GetByServiceId(Guid id)
        {
            var serviceSubscribers = serviceSubscriberRepo.GetAll(ss => ss.ServiceId == id).Value;
            return counting(serviceSubscribers);
        }


        public IEnumerable<ServiceSubscriber> GetSubscriberDetails(string phone) 
        {
            return serviceSubscriberRepo.GetAll(ss => ss.subscriber.phone == phone, null, new string[] { "service", "subscriber"}).Value.ToList();
        }

        /// <summary>
        /// Pages of 30 rows for one service; pageNumber is passed through unchanged.
        /// </summary>
        public IEnumerable<ServiceSubscriber> GetByServiceId(Guid id,int pageNumber)
        {
            return serviceSubscriberRepo.GetAll(ss => ss.ServiceId == id,null,null,30,pageNumber).Value;
        }

       /// <summary>
       /// Matches on phone and service and takes the first row, or null when the subscriber was
       /// never linked to that service.
       /// </summary>
       public ServiceSubscriber GetByLogDTO(CreateLogDTO logDTO)
        {
            return serviceSubscriberRepo.GetAll(ss=>ss.subscriberPhone==logDTO.subscriberPhone&&ss.ServiceId==logDTO.serviceId).Value.FirstOrDefault();
        }

        /// <summary>
        /// The today counts compare against DateTime.Today, local midnight, so they include rows
        /// created or updated since then. subscribers and UnSubscriber split total between them,
        /// and each count enumerates the input again.
        /// </summary>
        public ServicesSubscribeWithTotalsModel counting(IEnumerable<ServiceSubscriber> serviceSubscribers)
        {
            var totalsDTO = new ServicesSubscribeWithTotalsModel
            {
                total = serviceSubscribers.Count(),
                subscribers = serviceSubscribers.Where(ss => ss.IsSubscribed).Count(),
                todaySubscribers = serviceSubscribers.Where(ss => ss.created_at >= DateTime.Today && ss.IsSubscribed).Count(),
                todayUnSubscriber = serviceSubscribers.Where(ss => ss.updated_at >= DateTime.Today && ss.IsSubscribed == false).Count(),
                UnSubscriber = serviceSubscribers.Where(ss => ss.IsSubscribed == false).Count()
            };
            return totalsDTO;
        }
    }
    
}
