namespace SelsaRen.Activation
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("MSBuild", "15.9.21+g9802d43bc3")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/SelsaRen.Activation")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.datacontract.org/2004/07/SelsaRen.Activation", IsNullable=true)]
    public enum SelsaRenProducts {
        
        Unknown = 0,
        
        Recover2014 = 1,
        
        Comply2014 = 2,
        
        DataDiff2014 = 3,
        
        Diff2014 = 4,
        
        DiffAPI2014 = 5,
        
        Doc2014 = 6,
        
        Restore2014 = 7,
        
        Log2014 = 8,
        
        LogAPI2014 = 9,
        
        Monitor2014 = 10,
        
        Audit2014 = 11,
        
        AuditViewer2014 = 12,
        
        Build2014 = 13,
        
        Clean2014 = 14,
        
        Profile2014 = 15,
        
        Script2014 = 16,
        
        SourceControl2014 = 17,
        
        SourceControl2015 = 18,
        
        Generate2015 = 19,
        
        Doc2015 = 20,
        
        Monitor2015 = 21,
        
        Diff2015 = 22,
        
        Manage2015 = 23,
        
        Trigger2015 = 24,
        
        Audit2015 = 25,
        
        DataDiff2015 = 26,
        
        Build2015 = 27,
        
        Log2015 = 28,
        
        Log2016 = 29,
        
        Backup2016 = 30,
        
        Monitor2016 = 31,
        
        DataDiff2016 = 32,
        
        Generate2016 = 33,
        
        Doc2016 = 34,
        
        SourceControl2016 = 35,
        
        Build2016 = 36,
        
        Diff2016 = 37,
        
        Audit2016 = 38,
        
        Script2016 = 39,
        
        Trigger2016 = 40,
        
        Clean2016 = 41,
        
        DLM2016 = 42,
        
        Restore2016 = 43,
        
        Recover2016 = 44,
        
        Defrag2016 = 45,
        
        UnitTest2016 = 46,
        
        Backup2017 = 47,
        
        Job2017 = 48,
        
        Pump2017 = 49,
        
        Defrag2017 = 50,
        
        Doc2017 = 51,
        
        Monitor2017 = 52,
        
        Audit2017 = 53,
        
        Recover2017 = 54,
        
        Log2017 = 55,
        
        Restore2017 = 56,
        
        SourceControl2017 = 57,
        
        Generate2017 = 58,
        
        Enforce2017 = 59,
        
        DataDiff2017 = 60,
        
        Plan2017 = 61,
        
        Recover2018 = 62,
        
        Log2018 = 63,
    }
}
