using System.Xml.Serialization;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
public enum ChangeTypes {
    
    /// <remarks/>
    New,
    
    /// <remarks/>
    Change,
}
