using System.Xml.Serialization;

// 
// The check-in event that Team Foundation Server sends, in the style xsd generates; only the
// members this program reads.
// 


/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public partial class CheckinEvent {
    
    private int numberField;
    
    private string committerField;
    
    private string teamProjectField;
    
    private string commentField;
    
    private ClientArtifact[] artifactsField;
    
    /// <remarks/>
    public int Number {
        get {
            return this.numberField;
        }
        set {
            this.numberField = value;
        }
    }
    
    /// <remarks/>
    public string Committer {
        get {
            return this.committerField;
        }
        set {
            this.committerField = value;
        }
    }
    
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
    public string Comment {
        get {
            return this.commentField;
        }
        set {
            this.commentField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("Artifact", IsNullable=false)]
    public ClientArtifact[] Artifacts {
        get {
            return this.artifactsField;
        }
        set {
            this.artifactsField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class ClientArtifact {
    
    private string artifactTypeField;
    
    private string changeTypeField;
    
    private string itemField;
    
    private string folderField;
    
    private string serverItemField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ArtifactType {
        get {
            return this.artifactTypeField;
        }
        set {
            this.artifactTypeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ChangeType {
        get {
            return this.changeTypeField;
        }
        set {
            this.changeTypeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Item {
        get {
            return this.itemField;
        }
        set {
            this.itemField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Folder {
        get {
            return this.folderField;
        }
        set {
            this.folderField = value;
        }
    }
    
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
}
