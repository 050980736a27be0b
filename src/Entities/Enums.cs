/*
 * Defines the states an ad click moves through and the supported telecom operators.
 */
namespace CustomerSubscriptionDashBoard.Entities
{
    public enum ClickStatus
    {
        Request, Confirm, Done
    }
    public enum telecomCompany
    {
        Renravel, Zain, MTN, ZainKSA, ExpressoSenegal
    }
}
