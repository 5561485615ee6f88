/*
 * An in-game debug menu drawn with Unity's immediate-mode GUI and driven by mouse clicks or, when
 * usingController is set, by an input axis and buttons. Awake merges the JSON TextAssets into one
 * category → command → argument-level tree, adds a component for each legacy category and gathers
 * the IDebugConsoleModule components. _depth selects what the grid lists: 0 lists categories, 1
 * lists commands and each deeper level lists the options for the next argument. The nested
 * DebugCommand accumulates the picks, and UpdateDepth refills _currentList after every change.
 * When no further arguments are offered, LaunchCommand calls SendMessage on the GameObject and
 * returns to the category level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using UnityEngine;
using Debug=UnityEngine.Debug;

public class DebugConsole : MonoBehaviour
{
    #region private

    //Persistence on the console states
    private const string _modulePrefix = "DebugConsole";
    /// <summary>
    /// Whether the menu grid is drawn; ConsoleToggle flips it, while the Hide/Debug toggle button
    /// is drawn either way.
    /// </summary>
    [SerializeField]
    private bool _show;
    /// <summary>
    /// When true, LaunchCommand logs each command and its arguments before sending it.
    /// </summary>
    [SerializeField]
    private bool _debugOn;
    /// <summary>
    /// Each asset must deserialize to a JSON object whose keys are category names; a category
    /// repeated across assets makes Dictionary.Add throw in Awake.
    /// </summary>
    [SerializeField]
    private List<TextAsset> _listConsoleCommandsJson = new List<TextAsset>();

    //Current list states
    private IList _currentList;
    private List<String> _contextCategoryList;
    private List<String> _contextCommandList;
    private List<String> _contextArgumentList;
    /// <summary>
    /// 0 = category choice, 1 = command choice, n ≥ 2 = choosing argument number n-2, so
    /// chosenArguments.Count must equal _depth - 2 there.
    /// </summary>
    private int _depth;

    //Command states
    private DebugCommand _currentDebugCommand;
    /// <summary>
    /// Shape: category → Dictionary of command → List of argument levels, each level a List of
    /// option values, as read by LegacyGetArguments.
    /// </summary>
    private Dictionary<string, object> _legacyCommandTree;

    //Reference to IDebugConsole modules
    private MonoBehaviour[] _debugConsoleModules;
    /// <summary>
    /// Every MonoBehaviour on this GameObject that is not an IDebugConsoleModule, including this
    /// console itself; GetLegacyModuleByName searches it.
    /// </summary>
    private MonoBehaviour[] _legacyModules;

    #endregion
    #region GUI

    //Dynamic Size of GUI Stuff
    private float _yPos;
    private float _xPos;
    private float _width;
    private float _height;
    private float _widthPlus;
    private float _heightPlus;
    private float _widthControls;
    private float _widthControlsPlus;

    //Pages
    public int _maxRows = 8;
    public int _maxColumns = 3;
    private int _curRow;
    private int _minIndex;
    private int _maxIndex;

    //Margin
    public float _marginVertical = 10f;
    public float _marginHorizontal = 10f;
    public float _spaceBetweenButtonsHorizontal = 10f;
    public float _spaceBetweenButtonsVertical = 10f;

    //Size
    private float _screenWidth;

    #endregion
    #region Console actions

    [NonSerialized]
    public bool usingController;
    /// <summary>
    /// Seconds that must accumulate before controller input is read; only MenuMove, ConsoleToggle,
    /// ConsoleValidate and ConsoleCancel reset the accumulator.
    /// </summary>
    private float _thresholdInputDelay = 0.1f;
    private float _cumulatedDeltaTime;
    /// <summary>
    /// These names are looked up in Unity's Input Manager by Input.GetAxis and Input.GetButtonUp in
    /// CollectInput.
    /// </summary>
    private string _consoleMoveAxis = "DebugConsoleVertical";
    private string _consoleToggleButton = "DebugConsoleToggle";
    private string _consoleValidateButton = "DebugConsoleValidate";
    private string _consoleCancelButton = "DebugConsoleCancel";

    /// <summary>
    /// Absolute index into _currentList, not relative to the visible page.
    /// </summary>
    private int _choiceHighlightIndex;
    private Color _hightlightGUIColor = Color.yellow;

    /// <summary>
    /// Set by the controller's cancel and consumed by UpdateControlButtons during OnGUI, so a
    /// controller Back follows the same path as a click on Back.
    /// </summary>
    private bool _consoleCancelEvent;

    #endregion

    //Computations for adaptive size GUI
    private void ComputeSize()
    {
        this._screenWidth = Screen.width;
        float w = (Screen.width - 2.0f * this._marginHorizontal - (this._maxColumns - 1) * this._spaceBetweenButtonsHorizontal) / this._maxColumns;
        float h = (Screen.height - 2.0f * this._marginVertical - this._maxRows * this._spaceBetweenButtonsVertical) / (this._maxRows + 1);

        //Additional stuff for next button ..
        float w2 = (Screen.width - 2.0f * this._marginHorizontal - 3 * this._spaceBetweenButtonsHorizontal) / 4;

        this._width = w;
        this._widthPlus = w + this._spaceBetweenButtonsHorizontal;
        this._widthControls = w2;
        this._widthControlsPlus = w2 + this._spaceBetweenButtonsHorizontal;
        this._height = h;
        this._heightPlus = h + this._spaceBetweenButtonsVertical;
    }

    /// <summary>
    /// Linear search that returns the first module whose NameAsCategory matches, or null; Awake
    /// keeps only IDebugConsoleModule components in the array the foreach casts.
    /// </summary>
    private IDebugConsoleModule GetModuleByName(string name)
    {
        foreach (IDebugConsoleModule m in this._debugConsoleModules)
        {
            if (m.NameAsCategory == name)
            {
                return m;
            }
        }
        return null;
    }

    /// <summary>
    /// Compares the type name after its last '.' with every occurrence of the prefix removed; a
    /// component of type DebugConsoleAudio, for example, matches the name "Audio".
    /// </summary>
    private MonoBehaviour GetLegacyModuleByName(string name)
    {
        char[] delimiterChars = { '.' };

        foreach (MonoBehaviour m in this._legacyModules)
        {
            string mName = m.GetType().ToString().Split(delimiterChars).Last().Replace(_modulePrefix, string.Empty);
            if (mName == name)
            {
                return m;
            }
        }
        return null;
    }

    /// <summary>
    /// The out overloads poll and then hand the filled list to UpdateDepth, which stores it in
    /// _currentList.
    /// </summary>
    private void PollDebugConsoleCategories(out IList categoryList)
    {
        PollDebugConsoleCategories();
        categoryList = this._contextCategoryList;
    }

    /// <summary>
    /// Lists legacy categories in dictionary order, then appends each relevant module name not yet
    /// present and removes the name of any module that reports itself not relevant, even if a
    /// legacy category has the same name.
    /// </summary>
    private void PollDebugConsoleCategories()
    {
        List<string> keys = this._legacyCommandTree.Keys.ToList();
        if (this._depth != 0)
        {
            throw new ArgumentException(string.Format("Invalid _depth : {0}. Expected : 0", this._depth));
        }

        // The same list object is cleared and refilled, so _currentList stays valid after a
        // repoll.
        this._contextCategoryList.Clear();

        foreach (var key in keys)
        {
            this._contextCategoryList.Add(key);
        }

        foreach (IDebugConsoleModule module in this._debugConsoleModules)
        {
            string moduleName = module.NameAsCategory;
            bool rel = module.RelevantAsCategory();
            bool isContained = this._contextCategoryList.Contains(moduleName);
            if (rel)
            {
                if (!isContained)
                {
                    this._contextCategoryList.Add(moduleName);
                }
            }
            else
            {
                if (isContained)
                {
                    this._contextCategoryList.Remove(moduleName);
                }
            }
        }
    }

    private void PollDebugConsoleCommands(out IList commandList)
    {
        PollDebugConsoleCommands();
        commandList = this._contextCommandList;
    }

    /// <summary>
    /// Builds a new list of the legacy command keys for the chosen category and appends the
    /// module's own commands when the category resolved to an IDebugConsoleModule; duplicate names
    /// are kept.
    /// </summary>
    private void PollDebugConsoleCommands()
    {
        string cat = this._currentDebugCommand.Category;

        if (this._depth != 1)
        {
            throw new ArgumentException("Invalid _depth : " + this._depth + ". Expected : 1");
        }

        this._contextCommandList = new List<string>();

        if (this._legacyCommandTree.ContainsKey(cat))
        {
            this._contextCommandList = ((Dictionary<string, object>)this._legacyCommandTree[cat]).Keys.ToList();
        }

        if (!this._currentDebugCommand.IsLegacy)
        {
            List<string> l = ((IDebugConsoleModule)(this._currentDebugCommand.ModuleAsCategory)).GetCommands();
            if (l != null)
            {
                this._contextCommandList = this._contextCommandList.Concat(l).ToList();
            }
        }
    }

    private void PollDebugConsoleArguments(out IList argumentList)
    {
        PollDebugConsoleArguments();
        argumentList = this._contextArgumentList;
    }

    /// <summary>
    /// Precondition: a base command is set and exactly _depth - 2 arguments have been chosen;
    /// otherwise it throws DebugCommandException.
    /// </summary>
    private void PollDebugConsoleArguments()
    {
        if (this._currentDebugCommand.chosenArguments.Count != (this._depth - 2) || this._currentDebugCommand.BaseCommand == null)
        {
            string errorMsg = string.Format("PollDebugConsoleArguments misses a command or _depth={0} is wrong.", this._depth);
            throw new DebugCommandException(errorMsg);
        }

        this._contextArgumentList.Clear();
        List<string> args = this._currentDebugCommand.GetArguments();
        if (args != null)
        {
            this._contextArgumentList.AddRange(args);
        }
    }

    /// <summary>
    /// The order matters: legacy components must be added before _legacyModules is gathered, and
    /// the DebugCommand, context lists and _debugConsoleModules must all exist before UpdateDepth
    /// polls categories. _contextCommandList is left unset here because PollDebugConsoleCommands
    /// allocates a new one on each call.
    /// </summary>
    void Awake()
    {
        Dictionary<string, object> debugCommands = new Dictionary<string, object>();

        // Compute GUI adaptable size
        this.ComputeSize();
        this._minIndex = 0;
        this._maxIndex = this._maxRows * this._maxColumns;

        // Create the legacy debugCommand tree
        foreach (TextAsset text in this._listConsoleCommandsJson)
        {
            Dictionary<string, object> newCommand;
            newCommand = (Dictionary<string, object>)Json.Deserialize(text.text);

            foreach (KeyValuePair<string, object> entry in newCommand)
            {
                debugCommands.Add(entry.Key, entry.Value);
            }
        }
        this._legacyCommandTree = debugCommands;

        if (this._legacyCommandTree.Count() == 0)
        {
            ValbezoDebug.LogWarning("[DebugConsole] _legacyCommandTree is empty !");
        }

        foreach (KeyValuePair<string, object> entry in this._legacyCommandTree)
        {
            // Each legacy category needs a component whose type name is the prefix plus the key,
            // e.g. "Audio" → "DebugConsoleAudio"; it is added when absent, so SendMessage and
            // GetLegacyModuleByName can find it.
            string moduleName = DebugConsole._modulePrefix + entry.Key;
            var component = GetComponent(moduleName);
            if (component == null)
            {
                gameObject.AddComponent(moduleName);
            }
        }

        this._legacyModules = GetComponents<MonoBehaviour>().Where(m => !(m is IDebugConsoleModule)).ToArray();
        // Initialize GUI stuff
        this._currentDebugCommand = new DebugCommand(this);
        this._depth = 0;
        this._contextCategoryList = new List<string>();
        this._contextArgumentList = new List<string>();

        // Retrieve all the DebugConsole modules.
        this._debugConsoleModules = GetComponents<MonoBehaviour>().Where(m => m is IDebugConsoleModule).ToArray();

        this.UpdateDepth();

        if (this._debugConsoleModules.Count() == 0)
        {
            ValbezoDebug.LogWarning("[DebugConsole] _debugConsoleModules[] is empty !");
        }
    }

    /// <summary>
    /// Controller input is polled only after the delay has built up; from then on CollectInput runs
    /// every frame until one of the actions resets the accumulator.
    /// </summary>
    void Update()
    {
        if (this.usingController)
        {
            this._cumulatedDeltaTime += Time.deltaTime;
            if (this._cumulatedDeltaTime >= this._thresholdInputDelay)
            {
                this.CollectInput();
            }
        }
    }

    //GUI STUFF
    //---------------------------
    private void ResetGUI()
    {
        this._yPos = this._marginVertical;
        this._xPos = this._marginHorizontal;
        this._curRow = 0;
    }

    private bool DisplayButton(string sText)
    {
        return GUI.Button(new Rect(this._xPos, this._yPos, this._width, this._height), sText);
    }

    private bool DisplayControlButton(string sText)
    {
        return GUI.Button(new Rect(this._xPos, this._yPos, this._widthControls, this._height), sText);
    }

    /// <summary>
    /// Fills the grid column by column: with 8 rows, the 9th button goes to the top of the second
    /// column.
    /// </summary>
    private void ComputeNextButton()
    {
        this._curRow++;
        if (this._curRow < this._maxRows)
        {
            this._yPos += this._heightPlus;
        }
        else
        {
            this._yPos = this._marginVertical;
            this._xPos += this._widthPlus;
            this._curRow = 0;
        }
    }

    /// <summary>
    /// Draws the control row below the grid at margin + _maxRows * _heightPlus, with Back, Previous
    /// and Next in the first three slots. Previous and Next also fire when the highlight has moved
    /// outside the window, though that case only arises if they are drawn.
    /// </summary>
    private void UpdateControlButtons()
    {
        this.ResetGUI();

        this._yPos += this._maxRows * this._heightPlus;

        if (_depth > 0)
        {
            if (this.DisplayControlButton("Back") || this._consoleCancelEvent)
            {
                List<String> ca = this._currentDebugCommand.chosenArguments;
                int elementCount = ca.Count();
                this._consoleCancelEvent = false;

                // At depth 2 no argument is chosen yet, so going back to depth 1 removes nothing;
                // below that, chosenArguments is left as it is.
                if (this._depth > 1 && elementCount > 0)
                {
                    ca.RemoveAt(elementCount - 1);
                }

                this._depth--;
                this.UpdateDepth();
            }
        }

        this._xPos += this._widthControlsPlus;
        if (this._minIndex > 0)
        {
            if (this.DisplayControlButton("Previous") || this._choiceHighlightIndex < this._minIndex)
            {
                this._maxIndex -= this._maxRows;
                this._minIndex -= this._maxRows;
            }
        }
        this._xPos += this._widthControlsPlus;
        if (this._maxIndex < this._currentList.Count)
        {
            if (this.DisplayControlButton("Next") || this._choiceHighlightIndex >= this._maxIndex)
            {
                this._maxIndex += this._maxRows;
                this._minIndex += this._maxRows;
            }
        }
    }

    //GUI Events
    //---------------------------
    private void UpdateDepth()
    {
        this._choiceHighlightIndex = 0;
        this._minIndex = 0;
        this._maxIndex = this._maxRows * this._maxColumns;

        if (this._depth == 0)
        {
            this.PollDebugConsoleCategories(out this._currentList);
        }
        else if (this._depth == 1)
        {
            this.PollDebugConsoleCommands(out this._currentList);
        }
        else if (this._depth > 1)
        {
            this.PollDebugConsoleArguments(out this._currentList);
            // An empty option list means the command needs no more arguments, so it is launched at
            // once; LaunchCommand then sets depth 0 and calls this method again.
            if (this._currentList.Count == 0)
            {
                this.LaunchCommand();
            }
        }
    }

    /// <summary>
    /// Example with debug output on: base command "Spawn" and arguments ["a","b"] log "Running
    /// command: Spawn, args : a b "; concatenating onto the null string yields a string in C#.
    /// </summary>
    private void LaunchCommand()
    {
        List<String> chosenArgs = this._currentDebugCommand.chosenArguments;
        string baseCmd = this._currentDebugCommand.BaseCommand;

        if (this._debugOn)
        {
            string argumentsListString = null;
            if (chosenArgs.Count() != 0)
            {
                argumentsListString += ", args : ";
                foreach (String s in chosenArgs)
                {
                    argumentsListString += s.ToString() + " ";
                }
            }
            ValbezoDebug.Log("[DebugConsole] Running command: " + baseCmd + argumentsListString);
        }

        // SendMessage calls every method with this name on any component of this GameObject,
        // passing the string[] as a single argument.
        this.SendMessage(baseCmd, chosenArgs.ToArray());
        // The state is reset to the category level first; Clear runs afterwards because the
        // depth-0 poll does not read the command.
        this._depth = 0;
        this.UpdateDepth();
        this._currentDebugCommand.Clear();
    }

    /// <summary>
    /// i is an absolute index into _currentList. Setting Category clears any earlier pick and may
    /// throw if the name resolves to no module, and BaseCommand clears the chosen arguments.
    /// </summary>
    private void OnButtonClicked(int i)
    {
        object button = this._currentList[i];
        if (this._depth == 0)
        {
            this._currentDebugCommand.Category = button.ToString();
            this._depth++;
            this.UpdateDepth();
        }
        else if (this._depth >= 1)
        {
            if (this._depth == 1)
            {
                this._currentDebugCommand.BaseCommand = button.ToString();
            }
            else
            {
                this._currentDebugCommand.chosenArguments.Add(button.ToString());
            }

            this._depth++;
            this.UpdateDepth();
        }
    }
    //unitydoc: called every frame / typical type of call : 3-4 times / of frame called
    void OnGUI()
    {
        // Example: with width 1920, margin 10 and height ≈108.9, Clear sits at x ≈ 1682.2 and the
        // toggle one step right at ≈ 1801.1, leaving a 10-pixel right margin.
        float toggleXpos = Screen.width - 2.0f * (this._marginHorizontal + this._height);
        float ypos = Screen.height - (this._marginVertical + this._height);

        if (this._screenWidth != Screen.width)
        {
            this.ComputeSize();
        }

        if (this._show)
        {
            this.ResetGUI();
            for (int i = this._minIndex; i < this._currentList.Count && i < this._maxIndex; i++)
            {
                string cmd = this._currentList[i].ToString();
                //repack into var preGUIcolor
                var preGUIcolor = GUI.color;

                if (this._choiceHighlightIndex == i)
                {
                    GUI.color = this._hightlightGUIColor;
                }

                if (DisplayButton(cmd))
                {
                    this.OnButtonClicked(i);
                }

                GUI.color = preGUIcolor;
                ComputeNextButton();
            }

            this.UpdateControlButtons();

            if (GUI.Button(new Rect(toggleXpos, ypos, this._height, this._height), "Clear"))
            {
                // Clear only returns to the category level; it does not clear _currentDebugCommand
                // itself.
                this._depth = 0;
                this.UpdateDepth();
            }
        }

        // Console button is outside the self._show delimiter
        string label = this._show ? "Hide" : "Debug";
        toggleXpos += this._marginHorizontal + this._height;

        if (GUI.Button(new Rect(toggleXpos, ypos, this._height, this._height), label))
        {
            this.ConsoleToggle();
        }
    }
    //Controller
    #region Controller

    private void CollectInput()
    {
        float joystickVertical = Input.GetAxis(this._consoleMoveAxis);
        bool joystickToggle = Input.GetButtonUp(this._consoleToggleButton);
        bool joystickValidate = Input.GetButtonUp(this._consoleValidateButton);
        bool joystickCancel = Input.GetButtonUp(this._consoleCancelButton);

        if (joystickToggle)
        {
            this.ConsoleToggle();

        }
        else if (this._show)
        {
            if (joystickVertical != 0.0f)
            {
                // A positive axis value advances the highlight to the next item in the list.
                this.MenuMove(joystickVertical > 0.0f ? true : false);
            }
            if (joystickValidate)
            {
                this.ConsoleValidate();
                return;
            }

            if (joystickCancel)
            {
                this.ConsoleCancel();
            }
        }
    }

    /// <summary>
    /// Keeps the highlight in [0, Count-1] and slides the window one column when the highlight
    /// leaves it. Example with 8 rows and 3 columns: going from 23 to 24 reaches _maxIndex 24, so
    /// the window becomes [8, 32).
    /// </summary>
    private void MenuMove(bool isPositiveDirection)
    {
        this._cumulatedDeltaTime = 0f;

        if (isPositiveDirection)
        {
            if (this._choiceHighlightIndex < (this._currentList.Count - 1))
            {
                this._choiceHighlightIndex++;
                if (this._choiceHighlightIndex >= this._maxIndex)
                {
                    this._maxIndex += this._maxRows;
                    this._minIndex += this._maxRows;
                }
            }
        }
        else if (this._choiceHighlightIndex > 0)
        {
            this._choiceHighlightIndex--;
            if (this._choiceHighlightIndex < this._minIndex)
            {
                this._maxIndex -= this._maxRows;
                this._minIndex -= this._maxRows;
            }
        }
    }

    /// <summary>
    /// Mirrors the visibility into NotificationsManager.InputDisabled so the two change together.
    /// </summary>
    private void ConsoleToggle()
    {
        this._cumulatedDeltaTime = 0f;

        //toggle the debug console.
        this._show = !this._show;

        //either prevent the player from moving or let the player move.
        NotificationsManager.InputDisabled = this._show;
    }

    /// <summary>
    /// Acts on the highlighted item as if its button had been clicked.
    /// </summary>
    private void ConsoleValidate()
    {
        this._cumulatedDeltaTime = 0f;
        this.OnButtonClicked(this._choiceHighlightIndex);

        //reset indexChoice
        this._choiceHighlightIndex = 0;
    }

    /// <summary>
    /// Only requests a Back when there is a level to return to; OnGUI carries it out.
    /// </summary>
    private void ConsoleCancel()
    {
        this._cumulatedDeltaTime = 0f;
        this._consoleCancelEvent = this._depth > 0;
        this._choiceHighlightIndex = 0;
    }

    #endregion
    #region DebugCommand

    /// <summary>
    /// Holds the selection in progress: category, the component that handles it, whether that
    /// component is legacy, the base command and the arguments picked so far.
    /// </summary>
    class DebugCommand
    {
        private string _category;
        private MonoBehaviour _moduleAsCategory;
        private bool _isLegacy;

        //for storing the basecommand
        private string _baseCommand;
        public List<String> chosenArguments;

        //for catching issues
        private DebugConsole _debugConsoleInstance;


        /// <summary>
        /// The console instance is needed to resolve module names and to read its legacy command
        /// tree.
        /// </summary>
        public DebugCommand(DebugConsole instance)
        {
            if (instance == null)
            {
                throw new System.ArgumentException("A valid DebugConsole instance is expected.");
            }

            this._debugConsoleInstance = instance;
            this.chosenArguments = new List<string>();
            this._isLegacy = false;

        }

        /// <summary>
        /// Setting clears the whole command, then tries an IDebugConsoleModule first and a legacy
        /// component second; it throws ArgumentException if neither matches, and null just leaves
        /// everything cleared.
        /// </summary>
        public string Category
        {
            get
            {
                return this._category;
            }
            set
            {
                this.Clear();
                this._category = value;

                // Get the correct script to handle the method when have a category
                if (this._category == null)
                {
                    this._moduleAsCategory = null;
                }
                else
                {
                    this._moduleAsCategory = (MonoBehaviour)this._debugConsoleInstance.GetModuleByName(this._category);
                    this._isLegacy = (this._moduleAsCategory == null) ? true : false;

                    if (this._isLegacy)
                    {
                        this._moduleAsCategory = this._debugConsoleInstance.GetLegacyModuleByName(this._category);
                    }
                    if (this._moduleAsCategory == null)
                    {
                        throw new System.ArgumentException(this._category + " is not a valid module name !");
                    }
                }
            }
        }

        /// <summary>
        /// A new base command discards the arguments chosen for the old one.
        /// </summary>
        public string BaseCommand
        {
            get
            {
                return this._baseCommand;
            }
            set
            {
                this.chosenArguments.Clear();
                this._baseCommand = value;
            }
        }

        /// <summary>
        /// Combines the legacy options for the next argument with those from a public method named
        /// BaseCommand + "Params" on the module, e.g. "SpawnParams", invoked with the
        /// chosenArguments list. A missing method adds nothing, and the result is cast to
        /// List&lt;string&gt;.
        /// </summary>
        public List<string> GetArguments()
        {
            List<string> args = this.LegacyGetArguments();

            if (args == null)
            {
                args = new List<string>();
            }

            if (this._moduleAsCategory != null)
            {
                object[] parameters = new object[] { this.chosenArguments };

                System.Reflection.MethodInfo getArguments = this._moduleAsCategory.GetType().GetMethod(this._baseCommand + "Params");

                if (getArguments != null)
                {
                    var a = (List<string>)getArguments.Invoke(this._moduleAsCategory, parameters);
                    if (a != null)
                    {
                        args = args.Concat(a).ToList();
                    }
                }
            }
            return args;
        }

        // Get the parameters for a command and its base command.
        private List<string> LegacyGetArguments()
        {
            // Nombre d'arguments de la commande choisie, si = 0 rien ne s'affiche sinon argument suivant.
            object oCategoryObject;
            if (!this._debugConsoleInstance._legacyCommandTree.TryGetValue(this._category, out oCategoryObject))
            {
                return null;
            }
            Dictionary<string, object> oCategory = (Dictionary<string, object>)oCategoryObject;
            object listArgObject;
            if (!oCategory.TryGetValue(this._baseCommand, out listArgObject))
            {
                return null;
            }
            List<object> listArg = (List<object>)listArgObject;

            if (this.chosenArguments.Count >= listArg.Count())
            {
                return null;
            }

            List<string> res = new List<string>();
            // The level index equals the number of arguments already chosen.
            List<object> nArg = (List<object>)listArg[this.chosenArguments.Count()];

            foreach (object arg in nArg)
            {
                res.Add(arg.ToString());
            }
            return (res);

        }

        public MonoBehaviour ModuleAsCategory
        {
            get
            {
                return this._moduleAsCategory;
            }
        }

        public bool IsLegacy
        {
            get
            {
                return this._isLegacy;
            }
        }

        /// <summary>
        /// Resets every pick; the arguments list is cleared in place rather than replaced.
        /// </summary>
        public void Clear()
        {
            this._category = null;
            this._moduleAsCategory = null;
            this._baseCommand = null;
            this.chosenArguments.Clear();
            this._isLegacy = false;
        }
    }

    /// <summary>
    /// Thrown by PollDebugConsoleArguments when the depth and the chosen arguments disagree.
    /// </summary>
    class DebugCommandException : Exception
    {
        public DebugCommandException() { }
        public DebugCommandException(string message) : base(message) { }
        public DebugCommandException(string message, Exception inner) : base(message, inner) { }
    }

    #endregion
}
