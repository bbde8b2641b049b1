using System.Xml.Serialization;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public partial class SerializedWorkspace {
    private InternalMapping[] mappingsField;
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("InternalMapping", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
    [System.Xml.Serialization.XmlArrayAttribute("Mappings", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public InternalMapping[] Mappings {
        get {
            return this.mappingsField;
        }
        set {
            this.mappingsField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute("SerializedWorkspaceMappingsInternalMapping", AnonymousType=true)]
public partial class InternalMapping {
    private string serverItemField;
    private string localItemField;
    private string typeField;
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ServerItem {
        get {
            return this.serverItemField;
        }
        set {
            this.serverItemField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string LocalItem {
        get {
            return this.localItemField;
        }
        set {
            this.localItemField = value;
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
        }
    }
}
