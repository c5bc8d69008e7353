namespace Daldevel.RemoteDesktopManager
{
    public enum ContactConnectionType
    {
        None,
        Business,
        EmergencyContact,
        ITContact,
        OfficeGraph365,
        OnPremise,
        OnPremiseAD,
        OnPremiseAzureAD,
        OnPremiseLDAP,
        Online,
        OtherContact,
        Personal,
        SellerContact,
        SubContractor
    }
}
