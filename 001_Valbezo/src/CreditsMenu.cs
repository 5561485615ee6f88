/*
 * Builds a scrolling credits list. Start reads the active UI height, loads the Credits XML
 * resource, and adds one NGUI label per CreditsEntry, styled by its type and stacked downward.
 * Update moves the panel up at _movingSpeed each frame until the whole list has passed, then puts
 * it back just below the screen. _yPos is the running bottom of the list, so it sets both where
 * each label goes and where the scroll loops.
 */
using UnityEngine;

using Valbezo;
using Valbezo.Utils;

public class CreditsMenu : MonoBehaviour {

    [SerializeField]
    private UIPanel _creditsPanel;

    [SerializeField]
    private Font _font;

    /// <summary>
    /// Starts at 0 and drops by each label's font size, so after loading it equals minus the total
    /// list height.
    /// </summary>
    private float _yPos;
    private float _uiHeight = 1080.0f;

    [SerializeField]
    private float _fontSizeName = 30.0f;

    [SerializeField]
    private float _fontSizeTitle = 50.0f;

    [SerializeField]
    private float _fontSizeSubTitle = 40.0f;
    [SerializeField]
    
    private float _fontSizeLegalMention = 30.0f;

    [SerializeField]
    private Color _nameColor = Color.black;
    
    [SerializeField]
    private Color _titleColor = Color.black;

    [SerializeField]
    private Color _subTitleColor = Color.black;
    
    [SerializeField]
    private Color _legalMentionColor = Color.black;

    [SerializeField]
    private float _movingSpeed = 60.0f;

    /// <summary>
    /// Half the UI height plus 20 units. Placing the panel at the negative of this value starts the
    /// list just below the visible area.
    /// </summary>
    private Vector3 HalfScreenSize { get { return new Vector3 (0, _uiHeight / 2.0f + 20.0f, 0); } }

	void Start () {
        _uiHeight = GetComponentInParent<UIRoot>().activeHeight;
       
        _yPos = 0f;
        LoadConfigXml ();
        // The clip width keeps the screen's aspect ratio. Example: height 1080 on a 1920x1080
        // screen gives 1080*1920/1080 = 1920.
        GetComponent<UIPanel>().baseClipRegion = new Vector4 (0, 0, _uiHeight * Screen.width / Screen.height, _uiHeight);
    }

    void OnEnable () {
        
    }
    void OnDisable () {}

    void onSwitchMiddle()
    {
        // Resets the scroll to its starting position below the screen.
        _creditsPanel.transform.localPosition = -HalfScreenSize;
    }

    
    void Update ()
    {
        // Example: a list height of 500 and a UI height of 1080 make the limit 500 + 560 = 1060.
        // The panel rises until its y passes 1060, then restarts from -560.
        if (_creditsPanel.transform.localPosition.y <= -_yPos + HalfScreenSize.y) {
            _creditsPanel.transform.localPosition += new Vector3 (0, _movingSpeed * Time.deltaTime, 0);
        } else {
            _creditsPanel.transform.localPosition = -HalfScreenSize;
        }
    }
    
    /// <summary>
    /// Types are matched case-sensitively. An unknown type keeps the label's default color and
    /// size.
    /// </summary>
    private void CreateElement (string sType, string sValue) {
        UILabel label = NGUITools.AddWidget<UILabel>(_creditsPanel.gameObject);
        
        label.trueTypeFont = _font;
        if (sType.Equals ("Name")) {
            label.color = _nameColor;
            label.fontSize = (int) _fontSizeName;
        }
        if (sType.Equals ("Title")) {
            label.color = _titleColor;
            label.fontSize = (int) _fontSizeTitle;
        }
        if (sType.Equals ("SubTitle")) {
            label.color = _subTitleColor;
            label.fontSize = (int) _fontSizeSubTitle;
        }
        if (sType.Equals ("LegalMention")) {
            label.color = _legalMentionColor;
            label.fontSize = (int) _fontSizeLegalMention;
        }
        
        label.text = sValue;
        label.transform.localPosition = new Vector3 (0, _yPos, -1);
        label.width = 1000;
        
        // The next label starts one font size lower. Example: a size-50 title followed by a name
        // places the name 50 units below.
        _yPos -= label.fontSize;
    }
    
    
    /// <summary>
    /// Only direct children named CreditsEntry are used; others are logged and skipped. An entry
    /// missing type or value is logged and dropped without moving _yPos.
    /// </summary>
    private void LoadConfigXml () {
        TextAsset textAsset = (TextAsset)Resources.Load ("Credits");
        XMLParser xmlParser = new XMLParser (textAsset.text);
        XMLElement credits = xmlParser.Parse ();
        
        if (credits == null) {
            ValbezoDebug.LogError ("[Credits] Unable to find or load the credits XML file!");
            return;
        }
        
        foreach (IXMLNode entry in credits.Children) {
            string type = null;
            string value = null;
            
            if (!entry.value.Equals ("CreditsEntry")) {
                ValbezoDebug.LogWarning ("[Credits] Unexpected entry: " + entry.value);
                continue;
            }

            // If an attribute repeats, the last value wins. Other attribute names are ignored.
            foreach (XMLAttribute attrib in entry.Attributes) {
                if (attrib.name.Equals ("type")) {
                    type = attrib.value;
                    continue;
                }
                
                if (attrib.name.Equals ("value")) {
                    value = attrib.value;
                    continue;
                }				
            }
            
            if (type == null || value == null) {
                ValbezoDebug.LogError ("[Credits] Could not find required attributes 'type' and 'value' in CreditsEntry.");
            } else {
                CreateElement (type, value);
            }

        }   
    }
}
