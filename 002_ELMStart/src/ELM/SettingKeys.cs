namespace ELMStart.ELM
{
    /// <summary>
    /// The elm.cfg keys the settings dialog reads and writes.
    /// </summary>
    public enum SettingsEnum
    {
        TestServiceThumbprint = ElmCfg.TEST_ServiceCert,
        TestServiceSubject = ElmCfg.TEST_ServiceCertInfo,
        TestClientThumbprint = ElmCfg.TEST_ClientCert,
        TestClientSubject = ElmCfg.TEST_ClientCertInfo,
        ProdServiceThumbprint = ElmCfg.ServiceCert,
        ProdServiceSubject = ElmCfg.ServiceCertInfo,
        ProdClientThumbprint = ElmCfg.ClientCert,
        ProdClientSubject = ElmCfg.ClientCertInfo,
        MonitoringID = ElmCfg.MonitoringId,
        NotOffline = ElmCfg.IsOnlineELM,
        AutomaticPiv = ElmCfg.IsAutomatedPIV,
        TransmitAdressRight = ElmCfg.AdressWageStatementRight,
        ProxyServer = ElmCfg.ProxyServer,
        ProxyHostPort = ElmCfg.ProxyHostPort,
        ProxyUsername = ElmCfg.ProxyUser,
        ProxyPassword = ElmCfg.ProxyPass,
        TestServer = ElmCfg.TestServer,
        OperandSwitch = ElmCfg.SecondOperator,
        PdfSavePath = ElmCfg.ReportPath,
        ClientCertificateLocation = ElmCfg.ClientCertLocation
    }

    /// <summary>
    /// The swissdec.par keys of the tax certificate: the wage types whose sum tells whether a
    /// person was paid, and the child allowances paid through the AHV.
    /// </summary>
    public enum PrmKey
    {
        WasPaid = ElmParameter.Sat_HasPostPayment,
        ChildGiftByBusiness = ElmParameter.Sat_Fak_ChildAllowancePerAHV
    }
}
