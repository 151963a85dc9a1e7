/*
 * Loads the game's user-interface definitions from ".gis" XML files into two shared static lists,
 * one of styles and one of interface windows, and answers lookups against them. LoadAllStyles and
 * LoadAllInterfaces each scan folders and pass every matching file to a private loader. That
 * loader checks the root GIS version and builds business objects from the elements. Each interface
 * component is filled in two passes, first the shared fields and then its type-specific ones, and
 * onclick events go through one common helper. The Get methods scan the lists linearly, so they
 * find nothing (null or an empty list) until the matching Load call has run.
 */
#region Using Directives
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using Game.BO;
using MTV3D65;
#endregion

namespace Game.Handlers
{
    /// <summary>
    /// Every member is static, so all callers in the process share the one pair of lists held at
    /// the end of the class.
    /// </summary>
    [Serializable]
    public static class InterfaceHandler
    {
        #region Private Variables

        /// <summary>
        /// A file's root version must equal this string exactly: "1.0" passes, but "1.00" or "1"
        /// does not. A mismatching file is skipped silently, with no exception.
        /// </summary>
        private const string _gameGISversion = "1.0";
       
        #endregion

        #region General Functions

        /// <summary>
        /// Reads every ".gis" file directly inside path + "\GIS" and does not search subfolders.
        /// Styles are appended to LstStyles in the order Directory.GetFiles returns, which is not
        /// guaranteed to be sorted. A missing folder makes GetFiles throw
        /// DirectoryNotFoundException.
        /// </summary>
        public static void LoadAllStyles(string path)
        {
            // The backslash is joined literally, so a path "Data" becomes "Data\GIS".
            string[] fileEntries = Directory.GetFiles(path + "\\GIS");

            // Process the list of files found in the directory. 
            foreach (string fileName in fileEntries)
            {
                // The last four characters are compared exactly, so the test is case-sensitive:
                // "menu.gis" loads but "MENU.GIS" is skipped. LoadInterfaceFromFolder reads the
                // same folder, so one file may hold both style and script elements, and each
                // loader takes only its own.
                if (fileName.Substring((fileName.Length - 4)) == ".gis")
                {
                    LoadStyle(fileName);
                }
            }
        }

        /// <summary>
        /// Parses one file and appends one StyleBO per /GIS/style element. Styles are never
        /// replaced or deduplicated, so a name defined twice is stored twice and GetStyleByName
        /// returns the one added first.
        /// </summary>
        private static void LoadStyle(string fileName)
        {
            // open the XML file containing the interfaces
            XmlDocument xmlFile = new XmlDocument();
            // XmlDocument.Load throws XmlException on malformed XML. Nothing here catches it, so
            // it ends the whole LoadAllStyles call and the remaining files go unread.
            xmlFile.Load(fileName);

            XmlNodeList lstXMLGIS;
            XmlNodeList lstXMLStyles;
            // Stays empty when the root element is not GIS, so the version test below fails and
            // the file adds no styles.
            string xmlVersion = "";
            
            // get the layout version
            if (xmlFile.DocumentElement != null)
            {
                // An absolute path selects only a root element named GIS, so this list holds zero
                // or one node.
                lstXMLGIS = xmlFile.DocumentElement.SelectNodes("/GIS");
                if (lstXMLGIS != null)
                {
                    foreach (XmlNode node in lstXMLGIS)
                    {
                        // Attributes["version"] is null when the attribute is absent, so .Value
                        // throws NullReferenceException instead of the file being skipped.
                        xmlVersion = node.Attributes["version"].Value;
                    }

                    if (_gameGISversion == xmlVersion)
                    {
                        lstXMLStyles = xmlFile.DocumentElement.SelectNodes("/GIS/style");
                        foreach (XmlNode nodeStyle in lstXMLStyles)
                        {
                            // A missing "name" attribute throws. Sections absent from the XML
                            // (border, text, background, listitem, font) leave their properties as
                            // StyleBO's constructor sets them.
                            StyleBO newStyle = new StyleBO();

                            // basic info
                            newStyle.Name = nodeStyle.Attributes["name"].Value;

                            // Border Style
                            XmlNode nodeBorderStyle = nodeStyle.SelectSingleNode("border");

                            if (nodeBorderStyle != null)
                            {  
                                XmlNode nodeBorderColor = nodeBorderStyle.SelectSingleNode("color");
                                // A color element needs all four attributes r, g, b and a; a
                                // missing one, or a border with no color child, throws
                                // NullReferenceException. The numbers go into TV_COLOR unscaled
                                // and are parsed with the current culture, so "0.5" is read as
                                // intended only where the culture's decimal separator is a dot.
                                newStyle.BorderColor = new TV_COLOR(float.Parse(nodeBorderColor.Attributes["r"].Value),
                                                                    float.Parse(nodeBorderColor.Attributes["g"].Value),
                                                                    float.Parse(nodeBorderColor.Attributes["b"].Value),
                                                                    float.Parse(nodeBorderColor.Attributes["a"].Value));
                            }

                            // Text style
                            XmlNode nodeTextStyle = nodeStyle.SelectSingleNode("text");

                            if (nodeTextStyle != null)
                            {
                                // The "align" attribute is required whenever a text element exists
                                // and is stored as the raw string, unvalidated.
                                newStyle.TextAlignment = nodeTextStyle.Attributes["align"].Value;
                                XmlNode nodeTextColor = nodeTextStyle.SelectSingleNode("color");
                                // Follows the same four-attribute rule as the border color.
                                newStyle.TextColor = new TV_COLOR(float.Parse(nodeTextColor.Attributes["r"].Value),
                                                                    float.Parse(nodeTextColor.Attributes["g"].Value),
                                                                    float.Parse(nodeTextColor.Attributes["b"].Value),
                                                                    float.Parse(nodeTextColor.Attributes["a"].Value));
                            }

                            // background style
                            XmlNode nodeBackgroundStyle = nodeStyle.SelectSingleNode("background");

                            if (nodeBackgroundStyle != null)
                            {
                                XmlNode nodeBackgroundColor = nodeBackgroundStyle.SelectSingleNode("color");
                                // Only a color is read for a style background, whereas component
                                // backgrounds in LoadInterfaceComponentBase read an image name.
                                newStyle.BackgroundColor = new TV_COLOR(float.Parse(nodeBackgroundColor.Attributes["r"].Value),
                                                                    float.Parse(nodeBackgroundColor.Attributes["g"].Value),
                                                                    float.Parse(nodeBackgroundColor.Attributes["b"].Value),
                                                                    float.Parse(nodeBackgroundColor.Attributes["a"].Value));
                            }

                            // List item
                            XmlNode nodeListItemStyle = nodeStyle.SelectSingleNode("listitem");

                            if (nodeListItemStyle != null)
                            {
                                XmlNode nodeListItemColor = nodeListItemStyle.SelectSingleNode("color");
                                // The listitem section uses the same color parsing and rules as
                                // the sections above.
                                newStyle.ListItemColor = new TV_COLOR(float.Parse(nodeListItemColor.Attributes["r"].Value),
                                                                    float.Parse(nodeListItemColor.Attributes["g"].Value),
                                                                    float.Parse(nodeListItemColor.Attributes["b"].Value),
                                                                    float.Parse(nodeListItemColor.Attributes["a"].Value));
                            }


                            // font
                            XmlNode nodeFont = nodeStyle.SelectSingleNode("font");

                            if (nodeFont != null)
                            {
                                XmlNode nodeFontSize = nodeFont.SelectSingleNode("size");
                                // A FontBO is created only when a font element exists; otherwise
                                // Font is left as the StyleBO constructor sets it.
                                newStyle.Font = new FontBO();
                                // Once font is present, the size, bold and corr children are all
                                // required. Size must be an integer, so "12.5" throws
                                // FormatException. Bold must be "true" or "false" in any letter
                                // case.
                                newStyle.Font.Size = int.Parse(nodeFontSize.Attributes["value"].Value);
                                XmlNode nodeFontBold = nodeFont.SelectSingleNode("bold");
                                newStyle.Font.Bold = bool.Parse(nodeFontBold.Attributes["value"].Value);
                                XmlNode nodeFontCorr = nodeFont.SelectSingleNode("corr");
                                newStyle.Font.Corr = float.Parse(nodeFontCorr.Attributes["value"].Value);
                            }

                            // The style is added only after every section is filled. A parse
                            // failure part way through drops that style and, since nothing is
                            // caught, stops loading, with earlier styles of the same file already
                            // in the list.
                            LstStyles.Add(newStyle);
                        }
                    }
                }
            }       
        }
        #endregion        

        #region Specific Functions

        /// <summary>
        /// Linear, case-sensitive search. It returns the first match in load order, or null for an
        /// unknown name, so callers must handle null.
        /// </summary>
        public static StyleBO GetStyleByName(string name)
        {
            for (int i = 0; i < LstStyles.Count; i++)
            {
                if (LstStyles[i].Name == name)
                {
                    return LstStyles[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the matching interface or null. LoadInterface reuses an existing interface when
        /// it meets the same ID again, so while the list is filled only through it, at most one
        /// entry can match.
        /// </summary>
        public static InterfaceBO GetInterfaceById(string id)
        {
            for (int i = 0; i < LstInterfaces.Count; i++)
            {
                if (LstInterfaces[i].ID == id)
                {
                    return LstInterfaces[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Collects every interface whose Group equals id, in list order, and returns an empty list
        /// when nothing matches. Interfaces whose script had no group attribute keep InterfaceBO's
        /// default Group.
        /// </summary>
        public static List<InterfaceBO> GetGroupById(string id)
        {
            List<InterfaceBO> lstGroup = new List<InterfaceBO>();

            // Simple search function
            for (int i = 0; i < LstInterfaces.Count; i++)
            {
                if (LstInterfaces[i].Group == id)
                {
                    lstGroup.Add(LstInterfaces[i]);
                }
            }

            return lstGroup;
        }

        /// <summary>
        /// Scans every component of every interface, interfaces first, then components. The type is
        /// checked before the ID, so a component of another type with the same ID is passed over.
        /// For example, if a label and a radio button both use id "opt", this returns the radio
        /// button.
        /// </summary>
        public static RadioButtonBO GetRadioButtonById(string id)
        {
            RadioButtonBO Component = null;

            // simple searching function
            for (int i = 0; i < LstInterfaces.Count; i++)
            {
                for (int j = 0; j < LstInterfaces[i].LstComponents.Count; j++)
                {
                    // The is test guarantees the cast below cannot fail.
                    if (LstInterfaces[i].LstComponents[j] is RadioButtonBO)
                    {
                        Component = (RadioButtonBO)LstInterfaces[i].LstComponents[j];

                        if (Component.ID == id)
                        {
                            return Component;
                        }
                    }
                }
            }

            // Reached when no radio button carries the ID; a candidate left in Component from a
            // failed ID test is never returned.
            return null;
        }

        /// <summary>
        /// Same typed scan as GetRadioButtonById, restricted to ListBO; it returns the first list
        /// with the ID, or null.
        /// </summary>
        public static ListBO GetListById(string id)
        {
            ListBO Component = null;

            // simple searching function
            for (int i = 0; i < LstInterfaces.Count; i++)
            {
                for (int j = 0; j < LstInterfaces[i].LstComponents.Count; j++)
                {
                    if (LstInterfaces[i].LstComponents[j] is ListBO)
                    {
                        Component = (ListBO)LstInterfaces[i].LstComponents[j];

                        if (Component.ID == id)
                        {
                            return Component;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same typed scan for TextBoxBO; it returns the first match across all interfaces, or
        /// null.
        /// </summary>
        public static TextBoxBO GetTextBoxById(string id)
        {
            TextBoxBO Component = null;

            // simple searching function
            for (int i = 0; i < LstInterfaces.Count; i++)
            {
                for (int j = 0; j < LstInterfaces[i].LstComponents.Count; j++)
                {
                    if (LstInterfaces[i].LstComponents[j] is TextBoxBO)
                    {
                        Component = (TextBoxBO)LstInterfaces[i].LstComponents[j];

                        if (Component.ID == id)
                        {
                            return Component;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same typed scan for ImageBO. It matches the component's own ID, not the ImageName read
        /// from its nested image element.
        /// </summary>
        public static ImageBO GetImageById(string id)
        {
            ImageBO Component = null;

            // simple searching function
            for (int i = 0; i < LstInterfaces.Count; i++)
            {
                for (int j = 0; j < LstInterfaces[i].LstComponents.Count; j++)
                {
                    if (LstInterfaces[i].LstComponents[j] is ImageBO)
                    {
                        Component = (ImageBO)LstInterfaces[i].LstComponents[j];

                        if (Component.ID == id)
                        {
                            return Component;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same typed scan for LabelBO; it returns the first label with the ID, or null.
        /// </summary>
        public static LabelBO GetLabelById(string id)
        {
            LabelBO Component = null;

            // simple searching function
            for (int i = 0; i < LstInterfaces.Count; i++)
            {
                for (int j = 0; j < LstInterfaces[i].LstComponents.Count; j++)
                {
                    if (LstInterfaces[i].LstComponents[j] is LabelBO)
                    {
                        Component = (LabelBO)LstInterfaces[i].LstComponents[j];

                        if (Component.ID == id)
                        {
                            return Component;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same typed scan for ButtonBO. Buttons sharing an ID in different interfaces resolve to
        /// the one in the earliest interface in LstInterfaces.
        /// </summary>
        public static ButtonBO GetButtonById(string id)
        {
            ButtonBO Component = null;

            // simple searching function
            for (int i = 0; i < LstInterfaces.Count; i++)
            {
                for (int j = 0; j < LstInterfaces[i].LstComponents.Count; j++)
                {
                    if (LstInterfaces[i].LstComponents[j] is ButtonBO)
                    {
                        Component = (ButtonBO)LstInterfaces[i].LstComponents[j];

                        if (Component.ID == id)
                        {
                            return Component;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gathers radio buttons whose Group equals groupId from every interface, so one group can
        /// span several windows. Radio buttons without a selection element keep RadioButtonBO's
        /// default Group and are returned for that number.
        /// </summary>
        public static List<RadioButtonBO> GetRadioButtonGroupById(int groupId)
        {
            List<RadioButtonBO> lstResult = new List<RadioButtonBO>();

            for (int i = 0; i < LstInterfaces.Count; i++)
            {
                for (int j = 0; j < LstInterfaces[i].LstComponents.Count; j++)
                {
                    if (LstInterfaces[i].LstComponents[j] is RadioButtonBO)
                    {
                        RadioButtonBO Component = (RadioButtonBO)LstInterfaces[i].LstComponents[j];

                        if (Component.Group == groupId)
                        {
                            lstResult.Add(Component);
                        }
                    }
                }
            }

            return lstResult;
        }

        /// <summary>
        /// Same typed scan for CheckboxBO; the parameter is spelled ID but is compared the same
        /// way.
        /// </summary>
        public static CheckboxBO GetCheckBoxById(string ID)
        {
            CheckboxBO Component = null;

            // simple searching function
            for (int i = 0; i < LstInterfaces.Count; i++)
            {
                for (int j = 0; j < LstInterfaces[i].LstComponents.Count; j++)
                {
                    if (LstInterfaces[i].LstComponents[j] is CheckboxBO)
                    {
                        Component = (CheckboxBO)LstInterfaces[i].LstComponents[j];

                        if (Component.ID == ID)
                        {
                            return Component;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches a component of any type by ID and returns the first in scan order. LoadInterface
        /// adds components grouped by type, so within one window panels come before buttons, lines,
        /// labels and the rest. For example, a panel and a button both with id "main" in one window
        /// yield the panel. The result is typed as the base class, so callers must check the
        /// concrete type.
        /// </summary>
        public static InterfaceComponentBO GetParentControlById(string id)
        {
            InterfaceComponentBO Component;

            // simple searching function
            for (int i = 0; i < LstInterfaces.Count; i++)
            {
                for (int j = 0; j < LstInterfaces[i].LstComponents.Count; j++)
                {
                    Component = LstInterfaces[i].LstComponents[j];

                    if (Component.ID == id)
                    {
                        return Component;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Loads the top folder first, then the "Ingame Menu" subfolder. A script whose id already
        /// exists is updated in place, so the subfolder's definition of a shared id is applied on
        /// top of the earlier one. Both folders must exist, or GetFiles throws.
        /// </summary>
        public static void LoadAllInterfaces(string path)
        {

            #region Loading the Game Interfaces
            LoadInterfaceFromFolder(path, "\\GIS");
            #endregion

            #region Loading the Ingame Menu
            LoadInterfaceFromFolder(path, "\\GIS\\Ingame Menu");
            #endregion 
        }

        /// <summary>
        /// The folder is appended to path directly, so it must begin with the separator. Extension
        /// matching is case-sensitive, as in LoadAllStyles.
        /// </summary>
        private static void LoadInterfaceFromFolder(string path, string folder)
        {
            string[] fileEntries = Directory.GetFiles(path + folder);

            // Process the list of files found in the directory. 
            foreach (string fileName in fileEntries)
            {
                if (fileName.Substring((fileName.Length - 4)) == ".gis")
                {   
                    LoadInterface(fileName);
                }
            }
        }

        /// <summary>
        /// Parses one file and creates or updates one InterfaceBO per /GIS/script element. Like
        /// LoadStyle, it lets XML, parse and missing-attribute exceptions propagate to the caller.
        /// </summary>
        private static void LoadInterface(string fileName)
        {
            // open the XML file containing the interfaces
            XmlDocument xmlFile = new XmlDocument();
            xmlFile.Load(fileName);
            string xmlVersion = "";
            // Same single-root version read as in LoadStyle. A non-GIS root leaves the version
            // empty, and the file is skipped.
            XmlNodeList lstXMLGIS = xmlFile.DocumentElement.SelectNodes("/GIS");
            foreach (XmlNode node in lstXMLGIS)
            {
                xmlVersion = node.Attributes["version"].Value;
            }

            if (_gameGISversion == xmlVersion)
            {
                // Loading all the interfaces from the layout XML file
                XmlNodeList lstXMLScripts = xmlFile.DocumentElement.SelectNodes("/GIS/script");

                // Creo todas las interfaces
                foreach (XmlNode nodeScript in lstXMLScripts)
                {
                    // Creando nueva ventana
                    InterfaceBO newInterface = new InterfaceBO();
                    // Records whether newInterface came from LstInterfaces, so the finished object
                    // is added to the list only when it is new.
                    bool isExisting = false;
                    // Revisa si esta agregando interfaces repetidas a la lista y si es asi las reemplaza
                    string idScript = nodeScript.Attributes["id"].Value;
                    // An existing interface with this ID is reused as the same object. Its fields
                    // are overwritten, and the components built below are added to its
                    // LstComponents next to the ones it already had. The fresh InterfaceBO created
                    // above is then discarded.
                    for (int i = 0; i < LstInterfaces.Count; i++) if (LstInterfaces[i].ID == idScript) { newInterface = LstInterfaces[i]; isExisting = true; break; }

                    newInterface.ID = nodeScript.Attributes["id"].Value;
                    // When group is absent, a reused interface keeps its earlier Group and a new
                    // one keeps the constructor default.
                    if (nodeScript.Attributes["group"] != null)
                        newInterface.Group = nodeScript.Attributes["group"].Value;
                    newInterface.Name = nodeScript.Attributes["name"].Value;
                    // The name and visible attributes are required. Visible goes through
                    // bool.Parse, so "true" or "False" work, but "1" or "yes" throw
                    // FormatException.
                    newInterface.Visible = bool.Parse(nodeScript.Attributes["visible"].Value);

                    // Loading the panels
                    foreach (XmlNode nodePanel in nodeScript.SelectNodes("panel"))
                    {
                        PanelBO newPanel = new PanelBO();

                        // Loads the shared fields, then the panel's onclick events; panels read
                        // nothing else.
                        LoadInterfaceComponentBase(newPanel, nodePanel);
                        LoadInterfacePanel(newPanel, nodePanel);
                        
                        // Components are added grouped by element type in the fixed order of these
                        // loops (panels, buttons, lines, labels, lists, radio buttons, checkboxes,
                        // text boxes, images), not in XML document order.
                        newInterface.LstComponents.Add(newPanel);

                    }

                    // Loading the buttons
                    foreach (XmlNode nodeButton in nodeScript.SelectNodes("button"))
                    {
                        ButtonBO newButton = new ButtonBO();

                        // The shared fields must come first, because LoadInterfaceButton falls
                        // back to Style for a missing hoverstyle, and only
                        // LoadInterfaceComponentBase sets Style.
                        LoadInterfaceComponentBase(newButton, nodeButton);
                        LoadInterfaceButton(newButton, nodeButton);

                        newInterface.LstComponents.Add(newButton);
                    }

                    // Loading the Line
                    foreach (XmlNode nodeLine in nodeScript.SelectNodes("line"))
                    {
                        LineBO newLine = new LineBO();

                        // Lines get only the shared fields; no events or type-specific data are
                        // read for them.
                        LoadInterfaceComponentBase(newLine, nodeLine);

                        newInterface.LstComponents.Add(newLine);                                            
                    }

                    // Loading the labels
                    foreach (XmlNode nodeLabel in nodeScript.SelectNodes("label"))
                    {
                        LabelBO newLabel = new LabelBO();

                        LoadInterfaceComponentBase(newLabel, nodeLabel);
                        LoadInterfaceLabel(newLabel, nodeLabel);

                        newInterface.LstComponents.Add(newLabel);
                    }

                    // Loading list
                    foreach (XmlNode nodeList in nodeScript.SelectNodes("list"))
                    {
                        ListBO newList = new ListBO();

                        LoadInterfaceComponentBase(newList, nodeList);
                        LoadInterfaceList(newList, nodeList);

                        newInterface.LstComponents.Add(newList);
                    }

                    // Loading Radio Button
                    foreach (XmlNode nodeRadioButton in nodeScript.SelectNodes("RadioButton"))
                    {
                        // Element names match case-sensitively, so this loop needs "RadioButton"
                        // and the next needs "CheckBox", while the others are lowercase.
                        RadioButtonBO newRadioButton = new RadioButtonBO();

                        LoadInterfaceComponentBase(newRadioButton, nodeRadioButton);
                        LoadInterfaceRadioButton(newRadioButton, nodeRadioButton);

                        newInterface.LstComponents.Add(newRadioButton);
                    }

                    // Loading Check Box
                    foreach (XmlNode nodeCheckbox in nodeScript.SelectNodes("CheckBox"))
                    {
                        CheckboxBO newCheckbox = new CheckboxBO();

                        LoadInterfaceComponentBase(newCheckbox, nodeCheckbox);
                        LoadInterfaceCheckbox(newCheckbox, nodeCheckbox);

                        newInterface.LstComponents.Add(newCheckbox);
                    }

                    // Loading Text Box
                    foreach (XmlNode nodeTextbox in nodeScript.SelectNodes("textbox"))
                    {
                        TextBoxBO newTextBox = new TextBoxBO();

                        LoadInterfaceComponentBase(newTextBox, nodeTextbox);
                        LoadInterfaceTextBox(newTextBox, nodeTextbox);

                        newInterface.LstComponents.Add(newTextBox);
                    }

                    // Loading Images
                    foreach (XmlNode nodeImage in nodeScript.SelectNodes("image"))
                    {
                        ImageBO newImage = new ImageBO();

                        LoadInterfaceComponentBase(newImage, nodeImage);
                        LoadInterfaceImage(newImage, nodeImage);

                        newInterface.LstComponents.Add(newImage);
                    }
                    // A new interface is added only after all its components are built. An
                    // exception inside this script leaves a new interface out entirely, while a
                    // reused one keeps whatever was applied before the failure.
                    if (!isExisting)
                        LstInterfaces.Add(newInterface);
                }
            }            
        }

        /// <summary>
        /// Fills the fields every component shares and must run before the type-specific loaders.
        /// The "id" and "style" attributes are required; a missing one throws
        /// NullReferenceException. The style is kept as a name string, so it need not be loaded
        /// yet.
        /// </summary>
        private static void LoadInterfaceComponentBase(InterfaceComponentBO newComponent, XmlNode xmlNodeInterfaceComponent)
        {
            // Basic Componeten Info
            newComponent.ID = xmlNodeInterfaceComponent.Attributes["id"].Value;

            if (xmlNodeInterfaceComponent.Attributes["parentpanelid"] != null)
                newComponent.ParentPanelID = xmlNodeInterfaceComponent.Attributes["parentpanelid"].Value;
            else
                newComponent.ParentPanelID = "0";  // 0 quiere decir que no tiene un padre


            newComponent.Style = xmlNodeInterfaceComponent.Attributes["style"].Value;

            // A missing visible attribute defaults to true, unlike the script element, where
            // visible is required.
            if (xmlNodeInterfaceComponent.Attributes["visible"] != null)
                newComponent.Visible = bool.Parse(xmlNodeInterfaceComponent.Attributes["visible"].Value);
            else
                newComponent.Visible = true;            

            // Position on the screen
            if (xmlNodeInterfaceComponent.SelectSingleNode("position") != null)
            {                       
                // Both x and y are required. When no position element exists, Position and
                // Alignment are left at the component's defaults.
                XmlNode nodePosition = xmlNodeInterfaceComponent.SelectSingleNode("position");
                newComponent.Position = new TV_2DVECTOR(float.Parse(nodePosition.Attributes["x"].Value),
                                                        float.Parse(nodePosition.Attributes["y"].Value));

                // Alignment defaults to "left" only when a position element exists without an
                // align attribute.
                if (nodePosition.Attributes["align"] != null)
                    newComponent.Alignment = nodePosition.Attributes["align"].Value;
                else
                    newComponent.Alignment = "left";
            }

            // Margins
            XmlNode nodeMargin = xmlNodeInterfaceComponent.SelectSingleNode("margin");
            // Once margin is present, all four sides are required; a margin giving only top and
            // left throws NullReferenceException. Padding below follows the same rule.
            if (nodeMargin != null)
            {
                newComponent.TopMargin = float.Parse(nodeMargin.Attributes["top"].Value);
                newComponent.BottomMargin = float.Parse(nodeMargin.Attributes["bottom"].Value);
                newComponent.RightMargin = float.Parse(nodeMargin.Attributes["right"].Value);
                newComponent.LeftMargin = float.Parse(nodeMargin.Attributes["left"].Value);
            }

            // Padding
            XmlNode nodePadding = xmlNodeInterfaceComponent.SelectSingleNode("padding");
            if (nodePadding != null)
            {
                newComponent.TopPadding = float.Parse(nodePadding.Attributes["top"].Value);
                newComponent.BottomPadding = float.Parse(nodePadding.Attributes["bottom"].Value);
                newComponent.RightPadding = float.Parse(nodePadding.Attributes["right"].Value);
                newComponent.LeftPadding = float.Parse(nodePadding.Attributes["left"].Value);
            }

            // Alignment
            if (xmlNodeInterfaceComponent.SelectSingleNode("alignment") != null)
            {
                // Read only when an alignment element exists; otherwise both alignment fields keep
                // the component's defaults.
                XmlNode nodeAlignment = xmlNodeInterfaceComponent.SelectSingleNode("alignment");

                // The fallbacks here are "top" for vertical and "left" for horizontal, the values
                // GISS compares these strings with.
                if (nodeAlignment.Attributes["vertical"] != null)
                    newComponent.VerticalAlignment = nodeAlignment.Attributes["vertical"].Value;
                else
                    newComponent.VerticalAlignment = "top";

                if (nodeAlignment.Attributes["horizontal"] != null)
                    newComponent.HorizontalAlignment = nodeAlignment.Attributes["horizontal"].Value;
                else
                    newComponent.HorizontalAlignment = "left";
            }

            // Dimensions
            XmlNode nodeSize = xmlNodeInterfaceComponent.SelectSingleNode("size");
            // -1 marks a dimension the size element leaves out: <size width="200"/> gives Width
            // 200 and Height -1. With no size element, neither field is set here.
            if (nodeSize != null)
            {
                if (nodeSize.Attributes["height"] != null)
                    newComponent.Height = float.Parse(nodeSize.Attributes["height"].Value);
                else
                    newComponent.Height = -1;

                if (nodeSize.Attributes["width"] != null)
                    newComponent.Width = float.Parse(nodeSize.Attributes["width"].Value);
                else
                    newComponent.Width = -1;
            }

            // Border
            XmlNode nodeBorder = xmlNodeInterfaceComponent.SelectSingleNode("border");
            // A border element requires visible; with no border element, the border is off.
            if (nodeBorder != null)
                newComponent.BorderVisible = bool.Parse(nodeBorder.Attributes["visible"].Value);
            else
                newComponent.BorderVisible = false;

            // Background
            XmlNode nodeBackGround = xmlNodeInterfaceComponent.SelectSingleNode("background");
            if (nodeBackGround != null)
            {
                string texturefilename = nodeBackGround.Attributes["image"].Value;
                // Drops the last four characters, assuming a three-letter extension: "panel.png"
                // becomes "panel", but "panel.jpeg" becomes "panel." and a name under four
                // characters throws ArgumentOutOfRangeException.
                newComponent.BackgroundTextureName = texturefilename.Substring(0, texturefilename.Length - 4);

                // Repeat is set only when a background element exists, defaulting to "none";
                // without one, neither background field is touched.
                if (nodeBackGround.Attributes["repeat"] != null)
                    newComponent.BackgroundRepeat = nodeBackGround.Attributes["repeat"].Value;
                else
                    newComponent.BackgroundRepeat="none";
            }            
        }
        
        /// <summary>
        /// The hoverstyle attribute is required here, with no fallback to Style as buttons have.
        /// Text and images are optional, but an images element needs both unchecked and checked
        /// names.
        /// </summary>
        private static void LoadInterfaceCheckbox(CheckboxBO newCheckbox, XmlNode xmlNodeInterfaceCheckbox)
        {
            // Specific Options
            newCheckbox.StyleHover = xmlNodeInterfaceCheckbox.Attributes["hoverstyle"].Value;

            // Texts
            XmlNode nodeText = xmlNodeInterfaceCheckbox.SelectSingleNode("text");
            if (nodeText != null)
            {
                newCheckbox.Text = nodeText.Attributes["text"].Value;
            }

            // Images
            XmlNode nodeImages = xmlNodeInterfaceCheckbox.SelectSingleNode("images");
            if (nodeImages != null)
            {
                string file = nodeImages.Attributes["unchecked"].Value;
                // Each texture name loses its last four characters, following the same rule as the
                // component background image.
                newCheckbox.UncheckedTextureName = file.Substring(0, file.Length - 4);

                file = nodeImages.Attributes["checked"].Value;
                newCheckbox.CheckedTextureName = file.Substring(0, file.Length - 4);
            }            

            // The checkbox's onclick entries are appended in document order.
            AddEvents(xmlNodeInterfaceCheckbox, newCheckbox.LstEvents);
            
        }

        /// <summary>
        /// Same layout as the checkbox loader, plus the selection element for radio-group
        /// membership.
        /// </summary>
        private static void LoadInterfaceRadioButton(RadioButtonBO newRadioButton, XmlNode xmlNodeInterfaceRadioButton)
        {
            // Specific Options
            newRadioButton.StyleHover = xmlNodeInterfaceRadioButton.Attributes["hoverstyle"].Value;

            // Texts
            XmlNode nodeText = xmlNodeInterfaceRadioButton.SelectSingleNode("text");
            if (nodeText != null)
            {
                newRadioButton.Text = nodeText.Attributes["text"].Value;
            }

            // Images
            XmlNode nodeImages = xmlNodeInterfaceRadioButton.SelectSingleNode("images");
            if (nodeImages != null)
            {
                string file = nodeImages.Attributes["unchecked"].Value;
                newRadioButton.UncheckedTextureName = file.Substring(0, file.Length - 4);

                file = nodeImages.Attributes["checked"].Value;
                newRadioButton.CheckedTextureName = file.Substring(0, file.Length - 4);
            }

            // Selection
            XmlNode nodeSelection = xmlNodeInterfaceRadioButton.SelectSingleNode("selection");
            if (nodeSelection != null)
            {
                // Inside selection, the checked, value and group attributes are all required. The
                // group must parse as an integer, because GetRadioButtonGroupById compares it with
                // an int.
                newRadioButton.Selected = bool.Parse(nodeSelection.Attributes["checked"].Value);
                newRadioButton.Value = nodeSelection.Attributes["value"].Value;
                newRadioButton.Group = int.Parse(nodeSelection.Attributes["group"].Value);
            }            

            AddEvents(xmlNodeInterfaceRadioButton, newRadioButton.LstEvents);

        }

        /// <summary>
        /// Panels carry only the shared fields and their events.
        /// </summary>
        private static void LoadInterfacePanel(PanelBO newPanel, XmlNode xmlNodeInterfacePanel)
        {
            AddEvents(xmlNodeInterfacePanel, newPanel.LstEvents);
        }

        private static void LoadInterfaceButton(ButtonBO newButton, XmlNode xmlNodeInterfaceButton)
        {
            // A missing hoverstyle falls back to the normal style name, so StyleHover is always
            // set for buttons.
            if (xmlNodeInterfaceButton.Attributes["hoverstyle"] != null)
                newButton.StyleHover = xmlNodeInterfaceButton.Attributes["hoverstyle"].Value;
            else
                newButton.StyleHover = newButton.Style;

            // Without a text element, neither OriginalText nor Text is set.
            XmlNode nodeText = xmlNodeInterfaceButton.SelectSingleNode("text");
            if (nodeText != null)
            {                
                // OriginalText keeps the text as loaded, for RestoreText.
                newButton.OriginalText = nodeText.Attributes["text"].Value;
                newButton.Text = nodeText.Attributes["text"].Value;
            }

            AddEvents(xmlNodeInterfaceButton, newButton.LstEvents);
        }

        /// <summary>
        /// Uses the same hover fallback as buttons. Labels read no events, so onclick entries
        /// inside a label element are ignored.
        /// </summary>
        private static void LoadInterfaceLabel(LabelBO newLabel, XmlNode xmlNodeInterfaceLabel)
        {
            if (xmlNodeInterfaceLabel.Attributes["hoverstyle"] != null)
                newLabel.StyleHover = xmlNodeInterfaceLabel.Attributes["hoverstyle"].Value;
            else
                newLabel.StyleHover = newLabel.Style;

            XmlNode nodeText = xmlNodeInterfaceLabel.SelectSingleNode("text");
            if (nodeText != null)
            {
                newLabel.OriginalText = nodeText.Attributes["text"].Value;
                newLabel.Text = nodeText.Attributes["text"].Value;
            }
        }

        /// <summary>
        /// Text boxes require hoverstyle and, like labels, read no events.
        /// </summary>
        private static void LoadInterfaceTextBox(TextBoxBO newTextBox, XmlNode xmlNodeInterfaceTextBox)
        {
            // Specific Options
            newTextBox.StyleHover = xmlNodeInterfaceTextBox.Attributes["hoverstyle"].Value;

            // texts
            XmlNode nodeText = xmlNodeInterfaceTextBox.SelectSingleNode("text");
            if (nodeText != null)
            {
                newTextBox.OriginalText = nodeText.Attributes["text"].Value;
                newTextBox.Text = nodeText.Attributes["text"].Value;
            }
        }

        /// <summary>
        /// Uses the same hover fallback as buttons. The image name is kept with its extension,
        /// unlike background and checkbox textures, which have four characters stripped.
        /// </summary>
        private static void LoadInterfaceImage(ImageBO newImage, XmlNode xmlNodeInterfaceImage)
        {            
            if (xmlNodeInterfaceImage.Attributes["hoverstyle"] != null)
            {
                newImage.StyleHover = xmlNodeInterfaceImage.Attributes["hoverstyle"].Value;
            }
            else
            {
                newImage.StyleHover = newImage.Style;
            }

            // Selects a child element also named "image", relative to this component node, not the
            // component itself.
            XmlNode nodeImage = xmlNodeInterfaceImage.SelectSingleNode("image");
            if (nodeImage != null)
            {
                newImage.ImageName = nodeImage.Attributes["name"].Value; 
            }
        }

        private static void LoadInterfaceList(ListBO newList, XmlNode xmlNodeInterfaceList)
        {
            // specific options
            if (xmlNodeInterfaceList.Attributes["hoverstyle"] != null)
                newList.StyleHover = xmlNodeInterfaceList.Attributes["hoverstyle"].Value;
            else
                newList.StyleHover = newList.Style;

            XmlNode nodeItems = xmlNodeInterfaceList.SelectSingleNode("items");

            // Multi-selection defaults to off. Each item's Selected flag below is read as written.
            if (xmlNodeInterfaceList.Attributes["multiselect"] != null)
            {
                newList.MultiSelect = bool.Parse(xmlNodeInterfaceList.Attributes["multiselect"].Value);
            }
            else
            {
                newList.MultiSelect = false;
            }

           
            if (nodeItems != null)
            {
                // loading items
                ListItemBO newItem;
                // Items keep XML order. The "text" attribute is required and passed to the
                // ListItemBO constructor.
                foreach (XmlNode nodeListItem in nodeItems.SelectNodes("item"))
                {
                    newItem = new ListItemBO(nodeListItem.Attributes["text"].Value);

                    if (nodeListItem.Attributes["selected"] != null)
                    {
                        newItem.Selected = bool.Parse(nodeListItem.Attributes["selected"].Value);
                    }
                    else
                    {
                        newItem.Selected = false;
                    }

                    // filling item´s events
                    AddEvents(nodeListItem, newItem.LstEvents);

                    newList.LstItems.Add(newItem);
                }
            }

            // The list's own events are stored apart from its items' events, though both are read
            // by AddEvents.
            AddEvents(xmlNodeInterfaceList, newList.LstEvents);
        }

        /// <summary>
        /// Collects onclick handlers from every events child, not just the first, and appends them
        /// to the caller's list without clearing it. The command and parameter1 attributes are
        /// required; parameter2 to parameter6 are optional and stay at EventBO's defaults when
        /// absent. Other event element names are ignored.
        /// </summary>
        private static void AddEvents(XmlNode xmlNodeInterfaceComponent, List<EventBO> lstEvents)
        {
            EventBO newEvent;

            foreach (XmlNode nodeEvents in xmlNodeInterfaceComponent.SelectNodes("events"))
            {
                foreach (XmlNode nodeEventOnClick in nodeEvents.SelectNodes("onclick"))
                {
                    if (nodeEventOnClick != null)
                    {
                        newEvent = new EventBO();
                        newEvent.Command = nodeEventOnClick.Attributes["command"].Value;
                        newEvent.Parameter1 = nodeEventOnClick.Attributes["parameter1"].Value;

                        if (nodeEventOnClick.Attributes["parameter2"] != null)
                        {
                            newEvent.Parameter2 = nodeEventOnClick.Attributes["parameter2"].Value;
                        }

                        if (nodeEventOnClick.Attributes["parameter3"] != null)
                        {
                            newEvent.Parameter3 = nodeEventOnClick.Attributes["parameter3"].Value;
                        }

                        if (nodeEventOnClick.Attributes["parameter4"] != null)
                        {
                            newEvent.Parameter4 = nodeEventOnClick.Attributes["parameter4"].Value;
                        }

                        if (nodeEventOnClick.Attributes["parameter5"] != null)
                        {
                            newEvent.Parameter5 = nodeEventOnClick.Attributes["parameter5"].Value;
                        }

                        if (nodeEventOnClick.Attributes["parameter6"] != null)
                        {
                            newEvent.Parameter6 = nodeEventOnClick.Attributes["parameter6"].Value;
                        }

                        lstEvents.Add(newEvent);

                    }
                }
            }
        }

        #endregion

        #region Public Variables

        /// <summary>
        /// Both lists are public, shared process-wide and never cleared by this code. Calling
        /// LoadAllStyles again appends every style a second time, while LoadAllInterfaces reuses
        /// interfaces by ID but adds their components again.
        /// </summary>
        public static List<StyleBO> LstStyles = new List<StyleBO>();

        // lstInterfaces contains all the interface windows
        public static List<InterfaceBO> LstInterfaces = new List<InterfaceBO>();
        
        #endregion
    }
}
