/*
 * Collects free-trial sign-up details as strings: name, email, job title, country, company name
 * and size, how the customer heard about the service, and comments.
 */
namespace Intel.Alrovel.Server.Model
{
    public class FreeTrialCustomerInfo
    {
        public string Name { get; set; }

        public string Email { get; set; }        
        
        public string JobTitle { get; set; }

        public string Country { get; set; }
        
        public string CompanyName { get; set; }
        
        public string CompanySize { get; set; }
        
        public string HearAboutUs { get; set; }
        
        public string Comments { get; set; }
    }
}
