/*
 * Contract for managing ad companies and their clicks: creating, reading, updating and listing
 * companies, recording a click, confirming it, and searching recorded clicks by the criteria in
 * SearchAdClickDTO.
 */
using CustomerSubscriptionDashBoard.DTOs.AdCompanyDTOs;
using CustomerSubscriptionDashBoard.DTOs.LogDTOs;

namespace CustomerSubscriptionDashBoard.Services
{
    public interface IAdCompanyService
    {
        public Task CreateCompany(CreateAdCompanyDTO createAdCompanyDTO);

        public Task<AdCompanyDTO> GetById(Guid id);

        public Task UpdateCompany(AdCompanyDTO adCompanyDTO);

        public Task<List<AdCompanyDTO>> GetAll();

        public Task CreateCompanyClick(CreateCompanyClickDTO createCompanyClickDTO);

        public Task ConfirmAdClick(RequestConfirmAdClickDTO requestConfirmAdClickDTO);

        public Task<List<AdClickDTO>> Search(SearchAdClickDTO searchDTO);
    }
}
