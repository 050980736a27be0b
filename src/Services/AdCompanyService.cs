/*
 * Keeps the ad companies and the clicks recorded for them: it creates, reads and updates
 * companies, records and searches clicks, and confirms a click with the company that sent it.
 * Confirmation goes from ConfirmAdClick, which finds the click by its click id, to ConversionCall,
 * which builds the company's callback address and sends a GET. Each status change goes back
 * through UpdateClick. Every write is saved at once, and one HttpClient is held per service
 * instance for the callbacks.
 */
using CustomerSubscriptionDashBoard.DTOs.AdCompanyDTOs;
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.GenericRepository;
using System.Web;

namespace CustomerSubscriptionDashBoard.Services
{
    public class AdCompanyService:IAdCompanyService
    {
        private readonly IGenericRepository<AdCompany> _Repo;
        private readonly IGenericRepository<AdCompanyClick> _RepoClick;
        private readonly IGenericRepository<Service> _RepoSer;
        HttpClient client = new HttpClient();
        public AdCompanyService(IGenericRepository<AdCompany> Repo,
            IGenericRepository<AdCompanyClick>RepoClick,
            IGenericRepository<Service> RepoService)
        {
            _Repo = Repo;
            this._RepoClick = RepoClick;
            this._RepoSer = RepoService;
        }
        public async Task<List<AdClickDTO>> Search(SearchAdClickDTO searchDTO)
        {
            // The date range includes both ends and only the service is filtered in the query; the
            // company and phone filters then run in memory on the loaded list.
            var acc = _RepoClick.GetAll(c=>c.CreateDate>=searchDTO.from&&c.CreateDate<=searchDTO.to&&c.serviceId==searchDTO.serviceId,null,new string[] { "AdCompany", "Service" }).Value.ToList();
            if (searchDTO.adCompanyId.HasValue)
            {
                acc=acc.Where(c=>c.AdCompanyId==searchDTO?.adCompanyId).ToList();
            }
            if(!string.IsNullOrWhiteSpace(searchDTO?.phoneNumber))
            {
                var phone = searchDTO.phoneNumber.Trim();
                // Phone matching is by substring, so 555 finds 0555123, and clicks without a phone
                // are dropped once a phone is given.
                acc = acc.Where(c => c.PhoneNumber != null && c.PhoneNumber.Contains(phone)).ToList();
            }
            return acc.Select(AdClickDTO.GetDTO).ToList();
        }
        public async Task CreateCompany(CreateAdCompanyDTO createAdCompanyDTO)
        {
            var Entity = createAdCompanyDTO.GetEntity();
            _Repo.Insert(Entity);
            _Repo.Save();
        }

        public async Task<AdCompanyDTO> GetById(Guid id)
        {
            var find = _Repo.GetById(id);
            return AdCompanyDTO.GetDTO(find);
        }

        public async Task UpdateCompany(AdCompanyDTO adCompanyDTO)
        {
            var find = _Repo.GetById(adCompanyDTO.id);
           find =  adCompanyDTO.GetEntity(find);
            _Repo.Update(find);
            _Repo.Save();
        }

        public async Task<List<AdCompanyDTO>> GetAll()
        {
            return _Repo.GetAll().Value.Select(adc=>AdCompanyDTO.GetDTO(adc)).ToList();
        }

        public async Task CreateCompanyClick(CreateCompanyClickDTO createCompanyClickDTO)
        {
           var Entity = createCompanyClickDTO.GetEntity();
            _RepoClick.Insert(Entity);
            _RepoClick.Save();
        }

        public async Task ConfirmAdClick(RequestConfirmAdClickDTO requestConfirmAdClickDTO)
        {
            // An unknown click id, or a click already Done, is ignored without any error, and
            // nothing is sent to the partner.
            var entity= _RepoClick.GetAll(c => c.ClickId == requestConfirmAdClickDTO.clickId).Value.FirstOrDefault();
            if (entity == null || entity.Status == ClickStatus.Done)
            {
                return;
            }
            // The Confirm status and phone are saved before the partner is called, so a failed or
            // non-success call leaves the click in Confirm, and a later confirm of the same click
            // tries the call again.
            entity.Status = ClickStatus.Confirm;
            entity.PhoneNumber = requestConfirmAdClickDTO.phoneNumber;
            UpdateClick(entity);
            bool wasfound=await ConversionCall(entity.AdCompanyId,entity.ClickId);
            if (wasfound)
            {
                entity.Status=ClickStatus.Done;
                UpdateClick(entity);
            }

        }

        private async Task<bool> ConversionCall(Guid adCompanyId, string clickId)
        {
            var entity = _Repo.GetById(adCompanyId);
            var callBackUrl = entity.CallBackUrl;
            // The click id goes in under the first entry of Params: /cb?a=1 with cid becomes
            // /cb?a=1&cid=abc for click abc, and /cb becomes /cb?cid=abc.
            if (entity.CallBackUrl.Contains("?"))
            {
                callBackUrl = $"{entity.CallBackUrl}&{entity.Params[0]}={clickId}";
            }
            else
            {
                callBackUrl =$"{entity.CallBackUrl}?{entity.Params[0]}={clickId}";
            }
            var result = await client.GetAsync(callBackUrl);
            // Any success status code counts as a conversion; the response body is not read.
            if(result.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        private void UpdateClick(AdCompanyClick entity)
        {
            _RepoClick.Update(entity);
            _RepoClick.Save();

        }
    }
}
