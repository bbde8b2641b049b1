using System.Xml.Serialization;

// 
// The build completion event that Team Foundation Server sends, in the style xsd generates;
// only the members this program reads.
// 


/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public partial class BuildCompletionEvent {
    
    private string teamProjectField;
    
    private string titleField;
    
    private string typeField;
    
    private string buildMachineField;
    
    private string configurationField;
    
    private string completionStatusField;
    
    private string urlField;
    
    /// <remarks/>
    public string TeamProject {
        get {
            return this.teamProjectField;
        }
        set {
            this.teamProjectField = value;
        }
    }
    
    /// <remarks/>
    public string Title {
        get {
            return this.titleField;
        }
        set {
            this.titleField = value;
        }
    }
    
    /// <remarks/>
    public string Type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
        }
    }
    
    /// <remarks/>
    public string BuildMachine {
        get {
            return this.buildMachineField;
        }
        set {
            this.buildMachineField = value;
        }
    }
    
    /// <remarks/>
    public string Configuration {
        get {
            return this.configurationField;
        }
        set {
            this.configurationField = value;
        }
    }
    
    /// <remarks/>
    public string CompletionStatus {
        get {
            return this.completionStatusField;
        }
        set {
            this.completionStatusField = value;
        }
    }
    
    /// <remarks/>
    public string Url {
        get {
            return this.urlField;
        }
        set {
            this.urlField = value;
        }
    }
}
