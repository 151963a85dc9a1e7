/*
 * Renders every visible interface in InterfaceHandler.LstInterfaces as 2D boxes, textures and
 * text, and turns left clicks on them into string-named commands. These commands change
 * interfaces, lists, game info and game settings. Draw2D draws backgrounds, borders and
 * type-specific graphics, and DrawText draws text in a separate pass. CheckEvents hit-tests the
 * mouse and passes each clicked component's events to DoEventCommand. Positions come recursively
 * from each component's alignment, margins and parent panel, with -1 meaning a size that fills the
 * available space. The static fields _vecStart, _vecEnd and _useStyle are shared scratch state, so
 * a helper that reads them must run right after the call that sets them.
 */
using System;
using System.Collections.Generic;
using Game.Handlers;
using Game.BO;
using MTV3D65;

namespace Game
{
    /// <summary>
    /// Being static, the class keeps no per-interface state. The fields below are overwritten for
    /// each component in turn, so drawing or event checks for different components must not be
    /// interleaved, or one would read the other's corners and style.
    /// </summary>
    [Serializable()]
    public static class GISS
    {
        // The initial and end position of the 2d components
        private static TV_2DVECTOR _vecStart;
        /// <summary>
        /// Bottom-right corner that matches _vecStart. CalculateComponentTextVectors leaves it
        /// unchanged, which is why DrawList2D and CheckListItemEvents recompute it after calling
        /// that method.
        /// </summary>
        private static TV_2DVECTOR _vecEnd;
        /// <summary>
        /// Style read by the drawing code. ChooseComponentStyle sets it for the 2D pass, and each
        /// Draw*Text method and CheckListItemEvents set it for their own component before reading
        /// it.
        /// </summary>
        private static StyleBO _useStyle;
        
   
        // Is the mouse over a button?
        private static bool _isOverButton;

        // Draws the 2D part of the gui.
        public static void Draw2D(Core core, InputHandler inputHandler, TextureHandler textureHandler, TV_2DVECTOR screenSize)
        {
            // Interfaces are drawn in list order, so one drawn later paints over an earlier one
            // where they overlap.
            for (int i = 0; i < InterfaceHandler.LstInterfaces.Count; i++)
            {
                // A hidden interface is skipped as a whole, and its components' own Visible flags
                // are never consulted.
                if (InterfaceHandler.LstInterfaces[i].Visible)
                {
                    // Draw every component of the interface
                    DrawInterface2D(core, inputHandler, textureHandler, screenSize, InterfaceHandler.LstInterfaces[i]);
                }
            }          
        }

        // Draws every component of the current Interface
        private static void DrawInterface2D(Core core, InputHandler inputHandler, TextureHandler textureHandler, TV_2DVECTOR screenSize, InterfaceBO Interface)
        {
            // Components draw in list order, so a panel must come before its children in
            // LstComponents for the children to appear on top of its background.
            for (int i = 0; i < Interface.LstComponents.Count; i++)
            {
                InterfaceComponentBO interfaceComponent = Interface.LstComponents[i];
                // A component draws only when it is visible itself and the check on its parent
                // panel, looked up by ParentPanelID, also passes.
                if (interfaceComponent.Visible && Interface.GetComponentParentVisibility(interfaceComponent.ParentPanelID))
                {
                    DrawComponent2D(core, inputHandler, textureHandler, screenSize, Interface, interfaceComponent);
                }
            }          
        }

        /// <summary>
        /// Draws one component in a fixed order: layout, style, background, border, then
        /// type-specific extras. Layout must come first because ChooseComponentStyle hit-tests the
        /// mouse against _vecStart and _vecEnd. The extras come last so they sit on top of the
        /// background. The Width read before layout keeps its -1, so the x-repeat tiling below can
        /// swap in the laid-out width.
        /// </summary>
        private static void DrawComponent2D(Core core, InputHandler inputHandler, TextureHandler textureHandler, TV_2DVECTOR screenSize, InterfaceBO Interface, InterfaceComponentBO interfaceComponent)
        {
            // get the width and height of the component
            float componentWidth = interfaceComponent.Width;
            
            // Calculate the Vectors for the component borders
            CalculateComponent2DVectors(screenSize, interfaceComponent, Interface);
            // A width of -1 is the width the rectangle was given.
            if (componentWidth == -1)
                componentWidth = _vecEnd.x - _vecStart.x;
            // Choose the correct style for this component
            ChooseComponentStyle(interfaceComponent, inputHandler);
                
            // Draw the background of the component            
            if (interfaceComponent.BackgroundTextureName != null)
            {
                // When a texture is named, the fill colour is drawn beneath it only if the style's
                // alpha is above zero. With a fully transparent style colour, the texture alone
                // shows.
                if (_useStyle.BackgroundColor.a > 0.0f)
                {
                    TV_COLOR bgColor = _useStyle.BackgroundColor;
                    // RGBA packs the style colour's four components into the colour value that the
                    // 2D drawing calls take.
                    core.ScreenTv.Draw_FilledBox(_vecStart.x, _vecStart.y, _vecEnd.x, _vecEnd.y, core.Globals.RGBA(bgColor.r, bgColor.g, bgColor.b, bgColor.a));
                }
                // If requested repeat the texture on the x axes until the whole width is covered
                if (interfaceComponent.BackgroundRepeat == "x")
                {
                    // Create an instance of the texture we are going to repeat
                    int textureWidth = textureHandler.TexFactory.GetTextureInfo(textureHandler.LstTextureCollectionInterface[0].GetTextureByName(interfaceComponent.BackgroundTextureName)).Width;
                    // This is the number of whole tiles that fit in the width less RightMargin.
                    // For example, a width of 250, a RightMargin of 10 and a 64-pixel texture give
                    // 240 / 64 = 3.75, truncated to 3.
                    int howManyTimes = (int)((componentWidth - (int)interfaceComponent.RightMargin) / textureWidth);
                    // Tile i starts at textureWidth * i and ends one pixel short of the next tile,
                    // so adjoining tiles do not overlap. For a 64-pixel texture the tiles span 0
                    // to 63, 64 to 127, and so on.
                    for (int i = 0; i < howManyTimes; i++)
                    {
                        core.ScreenTv.Draw_Texture(textureHandler.LstTextureCollectionInterface[0].GetTextureByName(interfaceComponent.BackgroundTextureName),
                            _vecStart.x + (textureWidth * i), _vecStart.y,
                            _vecStart.x + (textureWidth * (i + 1)) - 1, _vecEnd.y);
                        
                    }
                    
                    // Any width left after the whole tiles gets one more, narrower tile.
                    // Continuing the example, 240 exceeds 3 * 64 = 192, so a final tile spans the
                    // remaining 48 pixels, from start + 192 to start + 240.
                    if ((componentWidth - interfaceComponent.RightMargin) > textureWidth * howManyTimes)
                    {
                        core.ScreenTv.Draw_Texture(textureHandler.LstTextureCollectionInterface[0].GetTextureByName(interfaceComponent.BackgroundTextureName),
                            _vecStart.x + (textureWidth * howManyTimes), _vecStart.y,
                            _vecStart.x + (textureWidth * howManyTimes) + (componentWidth - interfaceComponent.RightMargin) - (textureWidth * howManyTimes), _vecEnd.y);
                    }
                }
                else
                {
                    // Without x repetition, the single texture is drawn across the whole component
                    // rectangle.
                    core.ScreenTv.Draw_Texture(textureHandler.LstTextureCollectionInterface[0].GetTextureByName(interfaceComponent.BackgroundTextureName),
                        _vecStart.x, _vecStart.y,
                        _vecEnd.x, _vecEnd.y);
                }
            }
            else
            {
                // With no texture named, the style's background colour fills the box whatever its
                // alpha.
                TV_COLOR bgColor = _useStyle.BackgroundColor;
                core.ScreenTv.Draw_FilledBox(_vecStart.x, _vecStart.y, _vecEnd.x, _vecEnd.y,
                    core.Globals.RGBA(bgColor.r, bgColor.g, bgColor.b, bgColor.a));
            }

            // Draw the border of the component     
            if (interfaceComponent.BorderVisible)
            {
                // A border needs both the component's BorderVisible flag and a style to take the
                // border colour from.
                if (_useStyle != null)
                {
                    TV_COLOR borderColor = _useStyle.BorderColor;
                    // Draw_Box outlines the rectangle in the style's border colour, over the
                    // background just drawn.
                    core.ScreenTv.Draw_Box(_vecStart.x, _vecStart.y, _vecEnd.x, _vecEnd.y,
                        core.Globals.RGBA(borderColor.r, borderColor.g, borderColor.b, borderColor.a));
                }
            }

            // Draw the specific stuff for the component type
            if (interfaceComponent is RadioButtonBO)
            {
                // Only the first matching type gets extras. Buttons, labels and text boxes add
                // nothing here; their text comes from the separate DrawText pass.
                DrawRadioButton2D(core, textureHandler, (RadioButtonBO)interfaceComponent);
            }
            else if (interfaceComponent is CheckboxBO)
            {
                DrawCheckBox2D(core, textureHandler, (CheckboxBO)interfaceComponent);
            }
            else if (interfaceComponent is ListBO)
            {
                // The list is given screenSize and Interface because it recomputes positions for
                // its row layout.
                DrawList2D(core, screenSize, Interface, (ListBO)interfaceComponent);
            }
            else if (interfaceComponent is ImageBO)
            {
                DrawImage2D(core, textureHandler, (ImageBO)interfaceComponent);
            }
        }

        /// <summary>
        /// Highlights the selected rows of a list. Each row is one sample-text height tall,
        /// measured from "abc" in the list style's font, and rows start at _vecStart.y +
        /// TopPadding, so row i spans textHeight * i to textHeight * (i + 1). With start y 100,
        /// TopPadding 4 and height 16, row 2 runs from 136 to 152. CheckListItemEvents uses the
        /// same measure, so clicks land on the drawn rows.
        /// </summary>
        private static void DrawList2D(Core core, TV_2DVECTOR screenSize, InterfaceBO Interface, ListBO list)
        {
            // Get the height of the text inside the list, this will be used to draw the lines to indicate where items start and end.
            float textHeight = GetTextHeight(core, "abc", _useStyle.Font.ID);
            // Calculate the position where we have to draw the text.
            CalculateComponentTextVectors(screenSize, list, Interface, "left", GetTextWidth(core, "abc", _useStyle.Font.ID),
                GetTextHeight(core, "abc", _useStyle.Font.ID));
            // CalculateComponentTextVectors sets only _vecStart, so the end is fetched here to let
            // the highlight reach the list's right edge.
            _vecEnd = CalculateComponentEndPosition(screenSize, list, Interface);
            // Every selected row gets its own highlight, so a multi-select list can show several
            // at once.
            for (int i = 0; i < list.LstItems.Count; i++)
            {
                if (list.LstItems[i].Selected)
                {
                    // The highlight is a fixed opaque grey rather than a style colour, inset on
                    // the left by LeftPadding.
                    core.ScreenTv.Draw_FilledBox(_vecStart.x + list.LeftPadding, _vecStart.y + (textHeight * i) + list.TopPadding,
                        _vecEnd.x, _vecStart.y + (textHeight * (i + 1)) + list.TopPadding,
                        core.Globals.RGBA(0.5f, 0.5f, 0.5f, 1.0f));
                }
            }
        }

        /// <summary>
        /// Stretches the texture named by ImageName over the component rectangle set by
        /// DrawComponent2D, on top of its background.
        /// </summary>
        private static void DrawImage2D(Core core, TextureHandler textureHandler, ImageBO image)
        {
            core.ScreenTv.Draw_Texture(textureHandler.LstTextureCollectionInterface[0].GetTextureByName(image.ImageName), _vecStart.x, _vecStart.y,
                _vecEnd.x, _vecEnd.y);
        }

        /// <summary>
        /// Draws the checked or unchecked mark as a fixed 13 by 12 pixel texture at the component's
        /// top-left corner, whatever the component's size. DrawRadioButtonText shifts the label 20
        /// pixels right to clear it.
        /// </summary>
        private static void DrawRadioButton2D(Core core, TextureHandler textureHandler, RadioButtonBO radioButton)
        {
            if (radioButton.Selected)
            {
                core.ScreenTv.Draw_Texture(textureHandler.LstTextureCollectionInterface[0].GetTextureByName(radioButton.CheckedTextureName),
                    _vecStart.x, _vecStart.y, _vecStart.x + 13, _vecStart.y + 12);
            }
            else
            {
                core.ScreenTv.Draw_Texture(textureHandler.LstTextureCollectionInterface[0].GetTextureByName(radioButton.UncheckedTextureName), 
                    _vecStart.x, _vecStart.y, _vecStart.x + 13, _vecStart.y + 12);
            }
        }

        /// <summary>
        /// Works like the radio button but uses a 13 by 13 pixel mark. DrawCheckboxText also starts
        /// its text 20 pixels to the right of the corner.
        /// </summary>
        private static void DrawCheckBox2D(Core core, TextureHandler textureHandler, CheckboxBO checkBox)
        {
            if (checkBox.Selected)
            {
                core.ScreenTv.Draw_Texture(textureHandler.LstTextureCollectionInterface[0].GetTextureByName(checkBox.CheckedTextureName),
                    _vecStart.x, _vecStart.y, _vecStart.x + 13, _vecStart.y + 13);
            }
            else
            {
                core.ScreenTv.Draw_Texture(textureHandler.LstTextureCollectionInterface[0].GetTextureByName(checkBox.UncheckedTextureName),
                    _vecStart.x, _vecStart.y, _vecStart.x + 13, _vecStart.y + 13);
            }
        }
        
        /// <summary>
        /// Picks _useStyle for the 2D pass. Only buttons have a hover style, chosen when the mouse
        /// lies strictly inside the rectangle from CalculateComponent2DVectors, which must
        /// therefore run first. DrawButtonText always uses Style, so hovering changes a button's
        /// background and border but not its text colour.
        /// </summary>
        private static void ChooseComponentStyle(InterfaceComponentBO interfaceComponent, InputHandler inputHandler)
        {
            if(interfaceComponent is ButtonBO)
            {
                // Check wether we have a hover style
                if(CheckIsOverButton(_vecStart.x, _vecStart.y, _vecEnd.x, _vecEnd.y, inputHandler.MX, inputHandler.MY))
                {
                    // MX and MY are the mouse coordinates that the hit test compares against the
                    // two corners.
                    _useStyle = InterfaceHandler.GetStyleByName(interfaceComponent.StyleHover);
                }
                else
                {
                    _useStyle = InterfaceHandler.GetStyleByName(interfaceComponent.Style);
                }
            }
            else
            {
                _useStyle = InterfaceHandler.GetStyleByName(interfaceComponent.Style);
            }
        }
        
        // Calculates the Vectors for the component borders
        private static void CalculateComponent2DVectors(TV_2DVECTOR screenSize, InterfaceComponentBO interfaceComponent, InterfaceBO Interface)
        {
            // Calculate start position          
            _vecStart = CalculateComponentStartPosition(screenSize, interfaceComponent, Interface);
            // Calculate end position
            _vecEnd = CalculateComponentEndPosition(screenSize, interfaceComponent, Interface);
        }

        /// <summary>
        /// Returns a component's top-left corner in screen pixels. A top-level component is placed
        /// inside the whole screen. A child is placed inside its parent's rectangle, which is found
        /// by calling this method and CalculateComponentEndPosition on the parent, so nesting
        /// resolves by recursion up to the top-level panel.
        /// </summary>
        private static TV_2DVECTOR CalculateComponentStartPosition(TV_2DVECTOR screenSize, InterfaceComponentBO interfaceComponent, InterfaceBO Interface)
        {
            // The vector starts at 0,0, so an axis whose alignment matches none of the strings
            // below stays at the screen edge rather than the panel's.
            TV_2DVECTOR vecStart = new TV_2DVECTOR();
            TV_2DVECTOR vecPanelStart;
            TV_2DVECTOR vecPanelEnd;
            // A ParentPanelID of "0" or an empty string marks a top-level component, whose panel
            // is the screen from 0,0 to screenSize.
            if (interfaceComponent.ParentPanelID == "0" || interfaceComponent.ParentPanelID == "")
            {
                vecPanelStart = new TV_2DVECTOR(0, 0);
                vecPanelEnd = screenSize;
            }
            else
            {
                // The parent is looked up by ParentPanelID and placed by these same rules,
                // recursively.
                vecPanelStart = CalculateComponentStartPosition(screenSize, Interface.GetComponentParent(interfaceComponent.ParentPanelID), Interface);
                vecPanelEnd = CalculateComponentEndPosition(screenSize, Interface.GetComponentParent(interfaceComponent.ParentPanelID), Interface);
            }

            // Calculate start position
            if (interfaceComponent.HorizontalAlignment == "left") // Left alignment
            {
                // Left alignment adds LeftMargin and Position.x to the panel's left edge. A panel
                // at x 100 with LeftMargin 5 and Position.x 20 gives 125.
                vecStart.x = vecPanelStart.x + interfaceComponent.LeftMargin + interfaceComponent.Position.x;
            }
            else if (interfaceComponent.HorizontalAlignment == "right") // Right alignment
            {
                // Right alignment ignores Position.x and LeftMargin and puts the right edge
                // RightMargin inside the panel. A panel ending at 800 with RightMargin 10 and
                // Width 200 starts the component at 590.
                vecStart.x = vecPanelEnd.x - interfaceComponent.RightMargin - interfaceComponent.Width;
            }
            else if (interfaceComponent.HorizontalAlignment == "center") // Center alignment
            {
                // Center alignment centres Width on the panel's midpoint and ignores margins and
                // Position. A panel from 0 to 800 with Width 200 gives 300.
                vecStart.x = (vecPanelEnd.x + vecPanelStart.x) * 0.5f - (interfaceComponent.Width * 0.5f);
            }
            // The vertical axis follows the same three rules with TopMargin, BottomMargin,
            // Position.y and Height. The alignment strings are matched exactly and
            // case-sensitively.
            if (interfaceComponent.VerticalAlignment == "top") // Top alignment
            {
                vecStart.y = vecPanelStart.y + interfaceComponent.TopMargin + interfaceComponent.Position.y;
            }
            else if (interfaceComponent.VerticalAlignment == "bottom") // Bottom alignment
            {
                // A panel ending at 600 with BottomMargin 20 and Height 40 starts the component at
                // 540.
                vecStart.y = vecPanelEnd.y - interfaceComponent.BottomMargin - interfaceComponent.Height;
            }
            else if (interfaceComponent.VerticalAlignment == "center") // Center alignment
            {
                // A panel from 0 to 600 with Height 40 starts the component at 280.
                vecStart.y = (vecPanelEnd.y + vecPanelStart.y) * 0.5f - (interfaceComponent.Height * 0.5f);
            }

            return vecStart;
        }

        /// <summary>
        /// Returns the bottom-right corner as the start plus the size. A size of -1 means fill, and
        /// how much it fills depends on whether the component has a parent, as below.
        /// </summary>
        private static TV_2DVECTOR CalculateComponentEndPosition(TV_2DVECTOR screenSize, InterfaceComponentBO interfaceComponent, InterfaceBO Interface)
        {
            // Calculate start position
            TV_2DVECTOR vecStart = CalculateComponentStartPosition(screenSize, interfaceComponent, Interface);
            float componentWidth = interfaceComponent.Width;
            // On a top-level component, Width -1 is the screen width less both horizontal margins.
            // On an 800-pixel screen with margins of 10 and 10 that is 780, ending at 790 for a
            // left-aligned start at 10. For a child it is the full screen width, not the parent's
            // width.
            if (componentWidth == -1)
            {
                if (interfaceComponent.ParentPanelID == "0" || interfaceComponent.ParentPanelID == "")
                    componentWidth = screenSize.x - interfaceComponent.RightMargin - interfaceComponent.LeftMargin;
                else
                    componentWidth = screenSize.x;
            }
            float componentHeight = interfaceComponent.Height;
            // On a top-level component, Height -1 is the screen height less TopMargin and
            // BottomMargin. For a child it is worked out from the parent's end below.
            if (componentHeight == -1)
            {
                if (interfaceComponent.ParentPanelID == "0" || interfaceComponent.ParentPanelID == "")
                    componentHeight = screenSize.y - interfaceComponent.TopMargin - interfaceComponent.BottomMargin;
                else
                {
                    // Only this branch needs the parent's end, and it reaches the top-level panel
                    // by the same recursion as the start calculation.
                    TV_2DVECTOR vecPanelEnd = CalculateComponentEndPosition(screenSize, Interface.GetComponentParent(interfaceComponent.ParentPanelID), Interface);
                    // A child with height -1 reaches down to the parent's end less BottomMargin.
                    // For example, a parent ending at y 600 with BottomMargin 10 ends it at 590.
                    componentHeight = vecPanelEnd.y - interfaceComponent.BottomMargin - vecStart.y;
                }
            }

            return new TV_2DVECTOR(vecStart.x + componentWidth, vecStart.y + componentHeight);
        }

        /// <summary>
        /// Draws the text of every visible interface in the same order as Draw2D. Each text drawer
        /// recomputes its own position, since the shared corners hold whichever component was
        /// handled last.
        /// </summary>
        public static void DrawText(Core core, TV_2DVECTOR screenSize)
        {
            for (int i = 0; i < InterfaceHandler.LstInterfaces.Count; i++)
            {
                if (InterfaceHandler.LstInterfaces[i].Visible)
                {
                    DrawInterfaceText(core, screenSize, InterfaceHandler.LstInterfaces[i]);
                }
            }          
        }

        /// <summary>
        /// Dispatches each component to its text drawer by type. Unlike DrawInterface2D, visibility
        /// is tested inside each drawer, and components without text, such as images, are passed
        /// over.
        /// </summary>
        private static void DrawInterfaceText(Core core, TV_2DVECTOR screenSize, InterfaceBO Interface)
        {
            for (int i = 0; i < Interface.LstComponents.Count; i++)
            {
                if (Interface.LstComponents[i] is ButtonBO)
                {
                    ButtonBO button = (ButtonBO)Interface.LstComponents[i];
                    DrawButtonText(core, screenSize, Interface, button);
                }
                else if (Interface.LstComponents[i] is LabelBO)
                {
                    LabelBO label = (LabelBO)Interface.LstComponents[i];
                    DrawLabelText(core, screenSize, Interface, label);
                }
                else if (Interface.LstComponents[i] is ListBO)
                {
                    ListBO list = (ListBO)Interface.LstComponents[i];
                    DrawListText(core, screenSize, Interface, list);
                }
                else if (Interface.LstComponents[i] is RadioButtonBO)
                {
                    RadioButtonBO radioButton = (RadioButtonBO)Interface.LstComponents[i];
                    DrawRadioButtonText(core, screenSize, Interface, radioButton);
                }
                else if (Interface.LstComponents[i] is CheckboxBO)
                {
                    CheckboxBO checkBox = (CheckboxBO)Interface.LstComponents[i];
                    DrawCheckboxText(core, screenSize, Interface, checkBox);
                }
                else if (Interface.LstComponents[i] is TextBoxBO)
                {
                    TextBoxBO textBox = (TextBoxBO)Interface.LstComponents[i];
                    DrawTextBoxText(core, screenSize, Interface, textBox);
                }
            }
        }

        /// <summary>
        /// Button text uses Style only, so hovering does not recolour it.
        /// CalculateComponentTextVectors places _vecStart by the style's TextAlignment, using the
        /// measured text size, and the text is drawn from there.
        /// </summary>
        private static void DrawButtonText(Core core, TV_2DVECTOR screenSize, InterfaceBO Interface, ButtonBO button)
        {
            if (button.Visible && Interface.GetComponentParentVisibility(button.ParentPanelID))
            {
                _useStyle = InterfaceHandler.GetStyleByName(button.Style);
                // Draw the text
                TV_COLOR textColor = _useStyle.TextColor;
                // A TextAlignment other than "center" or "left" leaves the text at the component's
                // corner, the same as "left".
                CalculateComponentTextVectors(screenSize, button, Interface, _useStyle.TextAlignment, GetTextWidth(core, button.Text, _useStyle.Font.ID),
                    GetTextHeight(core, button.Text, _useStyle.Font.ID));
                core.ScreenText.NormalFont_DrawText(button.Text, _vecStart.x, _vecStart.y,
                    core.Globals.RGBA(textColor.r, textColor.g, textColor.b, textColor.a), _useStyle.Font.ID);
            }
        }

        private static void DrawRadioButtonText(Core core, TV_2DVECTOR screenSize, InterfaceBO Interface, RadioButtonBO radioButton)
        {
            if (radioButton.Visible && Interface.GetComponentParentVisibility(radioButton.ParentPanelID))
            {
                _useStyle = InterfaceHandler.GetStyleByName(radioButton.Style);
                // Draw the text
                TV_COLOR textColor = _useStyle.TextColor;
                CalculateComponentTextVectors(screenSize, radioButton, Interface, _useStyle.TextAlignment, GetTextWidth(core, radioButton.Text, _useStyle.Font.ID),
                    GetTextHeight(core, radioButton.Text, _useStyle.Font.ID));
                // The 20-pixel shift keeps the label clear of the 13-pixel-wide mark that
                // DrawRadioButton2D draws at the same corner.
                core.ScreenText.NormalFont_DrawText(radioButton.Text, _vecStart.x + 20, _vecStart.y,
                    core.Globals.RGBA(textColor.r, textColor.g, textColor.b, textColor.a), _useStyle.Font.ID);
            }
        }

        private static void DrawCheckboxText(Core core, TV_2DVECTOR screenSize, InterfaceBO Interface, CheckboxBO checkBox)
        {
            if (checkBox.Visible && Interface.GetComponentParentVisibility(checkBox.ParentPanelID))
            {
                _useStyle = InterfaceHandler.GetStyleByName(checkBox.Style);
                // Draw the text
                TV_COLOR textColor = _useStyle.TextColor;
                CalculateComponentTextVectors(screenSize, checkBox, Interface, _useStyle.TextAlignment, GetTextWidth(core, checkBox.Text, _useStyle.Font.ID),
                    GetTextHeight(core, checkBox.Text, _useStyle.Font.ID));
                // The same 20-pixel shift moves the text past the check mark.
                core.ScreenText.NormalFont_DrawText(checkBox.Text, _vecStart.x + 20, _vecStart.y,
                    core.Globals.RGBA(textColor.r, textColor.g, textColor.b, textColor.a), _useStyle.Font.ID);
            }
        }

        /// <summary>
        /// Labels draw at the aligned position with no padding, unlike text boxes and lists.
        /// </summary>
        private static void DrawLabelText(Core core, TV_2DVECTOR screenSize, InterfaceBO Interface, LabelBO label)
        {
            if (label.Visible && Interface.GetComponentParentVisibility(label.ParentPanelID))
            {
                _useStyle = InterfaceHandler.GetStyleByName(label.Style);
                // Draw the text
                TV_COLOR textColor = _useStyle.TextColor;
                CalculateComponentTextVectors(screenSize, label, Interface, _useStyle.TextAlignment, GetTextWidth(core, label.Text, _useStyle.Font.ID),
                    GetTextHeight(core, label.Text, _useStyle.Font.ID));
                core.ScreenText.NormalFont_DrawText(label.Text, _vecStart.x, _vecStart.y,
                    core.Globals.RGBA(textColor.r, textColor.g, textColor.b, textColor.a), _useStyle.Font.ID);
            }
        }
        /// <summary>
        /// Draws a text box's text, inset by LeftPadding and TopPadding, after word-wrapping it
        /// once before its first draw.
        /// </summary>
        private static void DrawTextBoxText(Core core, TV_2DVECTOR screenSize, InterfaceBO Interface, TextBoxBO textBox)
        {
            if (textBox.Visible && Interface.GetComponentParentVisibility(textBox.ParentPanelID))
            {
                _useStyle = InterfaceHandler.GetStyleByName(textBox.Style);
                // Draw the text
                TV_COLOR textColor = _useStyle.TextColor;
                CalculateComponentTextVectors(screenSize, textBox, Interface, _useStyle.TextAlignment, GetTextWidth(core, textBox.Text, _useStyle.Font.ID),
                    GetTextHeight(core, textBox.Text, _useStyle.Font.ID));

                if (!textBox.TextIsWrapped)
                {
                    // Wrapping rewrites textBox.Text itself with line breaks inserted, and the
                    // flag stops it from running again each frame. DoReplaceStringCommand clears
                    // the flag so that changed text gets wrapped again. A Width of -1 wraps at the
                    // width the box is drawn with.
                    float wrapWidth = textBox.Width == -1 ? CalculateComponentEndPosition(screenSize, textBox, Interface).x - CalculateComponentStartPosition(screenSize, textBox, Interface).x : textBox.Width;
                    // WordWrapText returns the text unchanged when it already fits. As an example,
                    // a Width of -1 on an 800-pixel screen with margins of 10 and 10 wraps at 780.
                    textBox.Text = GISS.WordWrapText(core.ScreenText, textBox.Text, _useStyle.Font.ID, wrapWidth);
                    textBox.TextIsWrapped = true;
                }
                core.ScreenText.NormalFont_DrawText(textBox.Text, _vecStart.x + textBox.LeftPadding, _vecStart.y + textBox.TopPadding,
                    core.Globals.RGBA(textColor.r, textColor.g, textColor.b, textColor.a), _useStyle.Font.ID);
            }
        }

        /// <summary>
        /// Draws each list item on its own row, spaced by the height of the first item's text.
        /// DrawList2D and CheckListItemEvents use the height of "abc" instead, so text, highlight
        /// and click areas line up only while the font gives both strings the same height.
        /// </summary>
        private static void DrawListText(Core core, TV_2DVECTOR screenSize, InterfaceBO Interface, ListBO list)
        {
            if (list.Visible && Interface.GetComponentParentVisibility(list.ParentPanelID))
            {
                _useStyle = InterfaceHandler.GetStyleByName(list.Style);
                // Draw the text
                TV_COLOR textColor = _useStyle.TextColor;
                // An empty list draws no text, which also keeps LstItems[0] from being read.
                if (list.LstItems.Count > 0)
                {
                    // Lists always use left alignment whatever the style says, so the rows start
                    // at the component's corner.
                    CalculateComponentTextVectors(screenSize, list, Interface, "left", GetTextWidth(core, list.LstItems[0].Text,
                        _useStyle.Font.ID),
                        GetTextHeight(core, list.LstItems[0].Text, _useStyle.Font.ID));
                    float textHeight = GetTextHeight(core, list.LstItems[0].Text, _useStyle.Font.ID);
                    for (int i = 0; i < list.LstItems.Count; i++)
                    {
                        core.ScreenText.NormalFont_DrawText(list.LstItems[i].Text,
                            _vecStart.x + list.LeftPadding, _vecStart.y + (textHeight * i) + list.TopPadding,
                            core.Globals.RGBA(textColor.r, textColor.g, textColor.b, textColor.a), _useStyle.Font.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Measures text in the given font and keeps only the width. GetTextHeight makes the same
        /// call and keeps the height, so callers that need both sizes measure twice.
        /// </summary>
        private static float GetTextWidth(Core core, string text, int font)
        {
            float width = 0;
            float height = 0;
            core.ScreenText.TextureFont_GetTextSize(text, font, ref width, ref height);
            return width;
        }

        private static float GetTextHeight(Core core, string text, int font)
        {
            float width = 0;
            float height = 0;
            core.ScreenText.TextureFont_GetTextSize(text, font, ref width, ref height);
            return height;
        }

        /// <summary>
        /// Sets only _vecStart, to the component's start corner plus an offset that places text of
        /// the given size. A size of -1 counts as the full screen here, without the margin
        /// deduction CalculateComponentEndPosition makes. So the centring offset for a -1 component
        /// comes from the whole screen size rather than the laid-out box.
        /// </summary>
        private static void CalculateComponentTextVectors(TV_2DVECTOR screenSize, InterfaceComponentBO interfaceComponent, InterfaceBO Interface, 
            string textAlignment, float textWidth, float textHeight)
        {
            // get the width and height of the component
            float componentWidth = interfaceComponent.Width;
            if (componentWidth == -1)
                componentWidth = screenSize.x;
            float componentHeight = interfaceComponent.Height;
            if (componentHeight == -1)
                componentHeight = screenSize.y;
            
            // Calculate text alignment offset
            TV_2DVECTOR vecTextOffset = new TV_2DVECTOR();
            
            if(textAlignment == "center") // Center alignment
            {
                // For example, a 200 by 40 component with text measuring 80 by 16 gives an offset
                // of 60, 12.
                vecTextOffset.x = (componentWidth * 0.5f) - (textWidth * 0.5f);
                vecTextOffset.y = (componentHeight * 0.5f) - (textHeight * 0.5f);
            }
            else if(textAlignment == "left") // Left alignment
            {
                // Left leaves the text at the corner. Any other string also yields a zero offset,
                // since the vector starts at 0,0.
                vecTextOffset.x = 0;
                vecTextOffset.y = 0;
            }

            // The corner is recomputed rather than read from _vecStart, because text drawing and
            // event checks do not run the 2D layout call first.
            _vecStart = CalculateComponentStartPosition(screenSize, interfaceComponent, Interface);
            _vecStart.x = _vecStart.x + vecTextOffset.x;
            _vecStart.y = _vecStart.y + vecTextOffset.y;
        }

        private static void CalculateComponentListTextVectors(TV_2DVECTOR screenSize, InterfaceComponentBO interfaceComponent, InterfaceBO Interface, string text)
        {
            _vecStart = new TV_2DVECTOR();
            if (interfaceComponent.ParentPanelID == "0" || interfaceComponent.ParentPanelID == "")
            {
                _vecStart = new TV_2DVECTOR(interfaceComponent.Position.x, interfaceComponent.Position.y);
            }
            else
            {
                if (Interface.GetComponentParent(interfaceComponent.ParentPanelID).Alignment == "right")
                {
                    _vecStart = new TV_2DVECTOR(screenSize.x - Interface.GetComponentParent(interfaceComponent.ParentPanelID).Position.x
                        + interfaceComponent.Position.x + 5, 
                        Interface.GetComponentParent(interfaceComponent.ParentPanelID).Position.y + interfaceComponent.Position.y + 5);
                }
                else if (Interface.GetComponentParent(interfaceComponent.ParentPanelID).Alignment == "center")
                {
                    _vecStart = new TV_2DVECTOR(screenSize.x * 0.5f - Interface.GetComponentParent(interfaceComponent.ParentPanelID).Width * 0.5f
                        + interfaceComponent.Position.x + 5,
                            screenSize.y * 0.5f - Interface.GetComponentParent(interfaceComponent.ParentPanelID).Height * 0.5f + interfaceComponent.Position.y + 5);
                }
                else
                {
                    _vecStart = new TV_2DVECTOR(Interface.GetComponentParent(interfaceComponent.ParentPanelID).Position.x + interfaceComponent.Position.x + 5,
                        Interface.GetComponentParent(interfaceComponent.ParentPanelID).Position.y + interfaceComponent.Position.y + 5);
                }
            }
        }

        // Checks the mouse and keyboard events
        public static void CheckEvents(Core core, TV_2DVECTOR screenSize, InputHandler inputHandler, GameStateBO gameStateBo, 
            GameInfoBO gameInfo, GameSettingsBO gameSettings, ModHandler modHandler)
        {
            // Walks the visible interfaces in list order. inputHandler.B1Pressed is set once the
            // first component handles a click, so no later component in this or another interface
            // acts on the same press.
            for (int i = 0; i < InterfaceHandler.LstInterfaces.Count; i++)
            {
                if (InterfaceHandler.LstInterfaces[i].Visible)
                {
                    // Check events for every component
                    CheckInterfaceEvents(core, screenSize, inputHandler, gameStateBo, gameInfo, gameSettings, 
                        InterfaceHandler.LstInterfaces[i], modHandler);
                }
            }
        }

        // Check events for all the components in a Interface.
        private static void CheckInterfaceEvents(Core core, TV_2DVECTOR screenSize, InputHandler inputHandler, GameStateBO gameStateBo, GameInfoBO gameInfo,
            GameSettingsBO gameSettings, InterfaceBO Interface, ModHandler modHandler)
        {
            // Only the component's own Visible flag is tested here. CheckComponentEvents adds the
            // parent-panel test for each type.
            for (int i = 0; i < Interface.LstComponents.Count; i++)
            {
                InterfaceComponentBO interfaceComponent = Interface.LstComponents[i];
                if (interfaceComponent.Visible)
                {
                    CheckComponentEvents(core, screenSize, inputHandler, gameStateBo, gameInfo, gameSettings, Interface,
                        interfaceComponent, modHandler);
                }
            }
        }

        /// <summary>
        /// Routes buttons, radio buttons, check boxes and lists to their click checks after the
        /// parent visibility test. Labels, text boxes and images take no clicks.
        /// </summary>
        private static void CheckComponentEvents(Core core, TV_2DVECTOR screenSize, InputHandler inputHandler, GameStateBO gameStateBo, GameInfoBO gameInfo, 
            GameSettingsBO gameSettings, InterfaceBO Interface, 
            InterfaceComponentBO interfaceComponent, ModHandler modHandler)
        {
            if (interfaceComponent is ButtonBO)
            {
                ButtonBO button = (ButtonBO)interfaceComponent;
                if (button.Visible && Interface.GetComponentParentVisibility(button.ParentPanelID))
                {
                    CheckButtonEvents(screenSize, inputHandler, gameStateBo, gameInfo, gameSettings, Interface, button, modHandler);
                }
            }
            else if (interfaceComponent is RadioButtonBO)
            {
                RadioButtonBO radioButton = (RadioButtonBO)interfaceComponent;
                if (radioButton.Visible && Interface.GetComponentParentVisibility(radioButton.ParentPanelID))
                {
                    CheckRadioButtonEvents(screenSize, inputHandler, gameStateBo, gameInfo, gameSettings, Interface, radioButton, modHandler);
                }
            }
            else if (interfaceComponent is CheckboxBO)
            {
                CheckboxBO checkBox = (CheckboxBO)interfaceComponent;
                if (checkBox.Visible && Interface.GetComponentParentVisibility(checkBox.ParentPanelID))
                {
                    CheckCheckBoxEvents(screenSize, inputHandler, gameStateBo, gameInfo, gameSettings, Interface, 
                        checkBox, modHandler);
                }
            }
            else if (interfaceComponent is ListBO)
            {
                ListBO list = (ListBO)interfaceComponent;
                if (list.Visible && Interface.GetComponentParentVisibility(list.ParentPanelID))
                {
                    CheckListEvents(core, screenSize, inputHandler, gameStateBo, gameInfo, gameSettings, Interface, list, modHandler);
                }
            }
        }

        // Check events for a button
        private static void CheckButtonEvents(TV_2DVECTOR screenSize, InputHandler inputHandler, GameStateBO gameStateBo, GameInfoBO gameInfo,
            GameSettingsBO gameSettings, InterfaceBO Interface, 
            ButtonBO button, ModHandler modHandler)
        {
            // Calculate the Vectors for the screen borders
            _vecStart = CalculateComponentStartPosition(screenSize, button, Interface);
            // The rectangle is laid out from scratch here because the shared corners may still
            // hold another component's values from drawing.
            _vecEnd = CalculateComponentEndPosition(screenSize, button, Interface);

            // The hit test is strict, so a click exactly on the border line misses.
            _isOverButton = CheckIsOverButton(_vecStart.x, _vecStart.y, _vecEnd.x, _vecEnd.y, inputHandler.MX, inputHandler.MY);

            // If we are on the button 
            if(_isOverButton)
            {
                // And the left button is pressed and we are not already busy with a B1 press
                if (inputHandler.B1 && !inputHandler.B1Pressed)
                {
                    // Do all the stuff that is connected to this event
                    for (int i = 0; i < button.LstEvents.Count; i++)
                    {
                        // Events run in list order, so a later command sees what earlier ones
                        // changed, such as a Show that follows a HideGroup.
                        DoEventCommand(button.LstEvents[i], gameStateBo, gameInfo, gameSettings, modHandler);
                    }
                    // Marking the press as handled makes a held mouse button fire only once. While
                    // B1Pressed stays true, every Check*Events method ignores B1.
                    inputHandler.B1Pressed = true;
                }
            }
        }

        // Check events for a radio button
        private static void CheckRadioButtonEvents(TV_2DVECTOR screenSize, InputHandler inputHandler, GameStateBO gameStateBo, GameInfoBO gameInfo, 
            GameSettingsBO gameSettings, InterfaceBO Interface, RadioButtonBO radioButton, ModHandler modHandler)
        {
            // Calculate the Vectors for the screen borders
            _vecStart = CalculateComponentStartPosition(screenSize, radioButton, Interface);
            // The radio button's hit area is the whole component rectangle, not only the 13 by 12
            // mark.
            _vecEnd = CalculateComponentEndPosition(screenSize, radioButton, Interface);

            _isOverButton = CheckIsOverButton(_vecStart.x, _vecStart.y, _vecEnd.x, _vecEnd.y, inputHandler.MX, inputHandler.MY);

            // If we are on the button 
            if (_isOverButton)
            {
                // And the left button is pressed and we are not already busy with a B1 press
                if (inputHandler.B1 && !inputHandler.B1Pressed)
                {
                    // Do all the stuff that is connected to this event
                    for (int i = 0; i < radioButton.LstEvents.Count; i++)
                    {
                        // A click does not change Selected by itself. The button changes only if
                        // one of its events is a ChangeSelection command.
                        DoEventCommand(radioButton.LstEvents[i], gameStateBo, gameInfo, gameSettings, modHandler);
                    }
                    inputHandler.B1Pressed = true;
                }
            }
        }

        // Check events for a check box
        private static void CheckCheckBoxEvents(TV_2DVECTOR screenSize, InputHandler inputHandler, GameStateBO gameStateBo, GameInfoBO gameInfo, 
            GameSettingsBO gameSettings, InterfaceBO Interface, CheckboxBO checkBox, ModHandler modHandler)
        {
            // Calculate the Vectors for the screen borders
            _vecStart = CalculateComponentStartPosition(screenSize, checkBox, Interface);
            _vecEnd = CalculateComponentEndPosition(screenSize, checkBox, Interface);

            // The check box's hit area is its whole rectangle, not just the mark.
            _isOverButton = CheckIsOverButton(_vecStart.x, _vecStart.y, _vecEnd.x, _vecEnd.y, inputHandler.MX, inputHandler.MY);

            // If we are on the box 
            if (_isOverButton)
            {
                // And the left button is pressed and we are not already busy with a B1 press
                if (inputHandler.B1 && !inputHandler.B1Pressed)
                {
                    // Do all the stuff that is connected to this event
                    for (int i = 0; i < checkBox.LstEvents.Count; i++)
                    {
                        // As with radio buttons, Selected changes only through a command in these
                        // events.
                        DoEventCommand(checkBox.LstEvents[i], gameStateBo, gameInfo, gameSettings, modHandler);
                    }
                    inputHandler.B1Pressed = true;
                }
            }
        }

        // Check wether a list has been clicked
        private static void CheckListEvents(Core core, TV_2DVECTOR screenSize, InputHandler inputHandler, GameStateBO gameStateBo,
            GameInfoBO gameInfo, GameSettingsBO gameSettings, 
            InterfaceBO Interface, ListBO list, ModHandler modHandler)
        {
            // Calculate the Vectors for the screen borders
            _vecStart = CalculateComponentStartPosition(screenSize, list, Interface);
            _vecEnd = CalculateComponentEndPosition(screenSize, list, Interface);

            // A click inside the list first works out which row was hit and only then runs the
            // list's own events, so those events see the updated selection.
            _isOverButton = CheckIsOverButton(_vecStart.x, _vecStart.y, _vecEnd.x, _vecEnd.y, inputHandler.MX, inputHandler.MY);

            // If we are on the list 
            if (_isOverButton)
            {
                // And the left button is pressed and we are not already busy with a B1 press
                if (inputHandler.B1 && !inputHandler.B1Pressed)
                {
                    // Check wether a item inside the list has been clicked
                    CheckListItemEvents(core, screenSize, inputHandler, gameStateBo, gameInfo, gameSettings, Interface, list, modHandler);
                    // Do all the stuff that is connected to this event
                    for (int i = 0; i < list.LstEvents.Count; i++)
                    {
                        DoEventCommand(list.LstEvents[i], gameStateBo, gameInfo, gameSettings, modHandler);
                    }
                    inputHandler.B1Pressed = true;
                }
            }
        }

        // Check wether a item inside the list has been clicked
        private static void CheckListItemEvents(Core core, TV_2DVECTOR screenSize, InputHandler inputHandler, GameStateBO gameStateBo, GameInfoBO gameInfo,
            GameSettingsBO gameSettings, InterfaceBO Interface, ListBO list, ModHandler modHandler)
        {
            // The rows are measured in the list's own font, as DrawList2D draws them.
            _useStyle = InterfaceHandler.GetStyleByName(list.Style);
            // Get the height of the text inside the list, this will be used to draw the lines to indicate where items start and end.
            float textHeight = GetTextHeight(core, "abc", _useStyle.Font.ID);
            // Finds the row under the mouse using DrawList2D's row geometry. Each row's hit band
            // is widened by a pixel above and below to offset CheckIsOverButton's strict
            // comparisons. Adjoining bands therefore overlap by two pixels, and the first hit
            // wins. With start y 100, TopPadding 4 and height 16, row 0 covers 103 to 121 and row
            // 1 covers 119 to 137, so a mouse at y 120 picks row 0.
            for (int i = 0; i < list.LstItems.Count; i++)
            {

                // Calculate the position where we have to draw the text.
                CalculateComponentTextVectors(screenSize, list, Interface, "left", GetTextWidth(core, "abc", _useStyle.Font.ID),
                    GetTextHeight(core, "abc", _useStyle.Font.ID));
                // This is recomputed on every pass because CalculateComponentTextVectors leaves
                // _vecEnd unchanged; the value is the same for every row.
                _vecEnd = CalculateComponentEndPosition(screenSize, list, Interface);

                _isOverButton = CheckIsOverButton(_vecStart.x + list.LeftPadding, _vecStart.y + (textHeight * i) + list.TopPadding - 1, 
                                                  _vecEnd.x, _vecStart.y + (textHeight * (i + 1)) + list.TopPadding + 1, inputHandler.MX, inputHandler.MY);

                // If we are on the button 
                if (_isOverButton)
                {
                    // Do all the stuff that is connected to this event
                    for (int j = 0; j < list.LstItems[i].LstEvents.Count; j++)
                    {
                        // The item's own events run before its selection flips, so they see the
                        // state from before the click.
                        DoEventCommand(list.LstItems[i].LstEvents[j], gameStateBo, gameInfo, gameSettings, modHandler);
                    }
                    
                    // Multi-select toggles just the clicked item and leaves the others as they
                    // were.
                    if (list.MultiSelect)
                    {
                        if (list.LstItems[i].Selected)
                        {
                            list.LstItems[i].Selected = false;
                        }
                        else
                        {
                            list.LstItems[i].Selected = true;
                        }
                    }
                    else
                    {
                        // Single select toggles the clicked item and clears all others, so
                        // clicking the item that is already selected leaves nothing selected.
                        if (list.LstItems[i].Selected)
                        {
                            list.LstItems[i].Selected = false;
                        }
                        else
                        {
                            list.LstItems[i].Selected = true;
                        }
                        // Unselect the other items
                        for (int j = 0; j < list.LstItems.Count; j++)
                        {
                            if (j != i)
                            {
                                list.LstItems[j].Selected = false;
                            }
                        }
                    }
                    
                    // Stopping at the first hit means one click affects at most one item.
                    break;
                }
            }
        }

        // Does the actions belonging the the events fot the panel
        public static void DoEventCommand(EventBO eventt, GameStateBO gameStateBo, GameInfoBO gameInfo, GameSettingsBO gameSettings, 
            ModHandler modHandler)
        {
            // Routes an event by its Command string, matched exactly and case-sensitively; an
            // unknown command does nothing. Parameter1 to Parameter4 mean something different for
            // each command, as each handler below shows. The method is public, so the same
            // commands can be run outside a click.
            switch (eventt.Command)
            {
                case "Show":
                    DoShowCommand(eventt);
                    break;
                case "Hide":
                    DoHideCommand(eventt);
                    break;
                case "HideGroup":
                    DoHideGroupCommand(eventt);
                    break;
                case "Quit":
                    DoQuitCommand(eventt, gameStateBo);
                    break;
                case "ChangeSelection":
                    DoChangeSelectionCommand(eventt);
                    break;
                case "AddTo":
                    DoAddToCommand(eventt);
                    break;
                case "Clear":
                    DoClearCommand(eventt);
                    break;
                case "AddToInterface":
                    DoAddToInterfaceCommand(eventt, gameInfo, modHandler);
                    break;
                case "SetVariableValue":
                    DoSetVariableValueCommand(eventt, gameInfo, gameSettings);
                    break;
                case "IncreaseVariableValue":
                    DoIncreaseVariableValue(eventt, gameInfo, gameSettings);
                    break;
                case "DecreaseVariableValue":
                    DoDecreaseVariableValue(eventt, gameInfo, gameSettings);
                    break;
                case "ReplaceString":
                    DoReplaceStringCommand(eventt, gameInfo, gameSettings, modHandler);
                    break;
                case "RestoreText":
                    DoRestoreTextCommand(eventt);
                    break;
                case "Save":
                    DoSaveCommand(eventt, gameSettings);
                    break;
                case "SetSelection":
                    DoSetSelectionCommand(eventt, gameSettings);
                    break;
                case "Run":
                    DoRunCommand(eventt, gameInfo, gameStateBo, modHandler);
                    break;
            }
        }
        
        /// <summary>
        /// Sets the map to start together with the main-menu flag. The map comes from the selected
        /// value of a tutorial list, from the current mission of the selected colony, or from the
        /// selected colony game. "mainmenu" only sets ShowMainMenu back to true.
        /// </summary>
        public static void DoRunCommand(EventBO eventt, GameInfoBO gameInfo, GameStateBO gameStateBo, ModHandler modHandler)
        {
            switch (eventt.Parameter1)
            {
                // A demo or tutorial is going to be started
                case "tutorial":
                    // Only a Parameter2 of "ListSelectedValue" does anything here. Other values
                    // leave both the map and the menu unchanged.
                    switch (eventt.Parameter2)
                    {
                        case "ListSelectedValue":
                            gameInfo.SelectedMap = InterfaceHandler.GetListById(eventt.Parameter3).GetSelectedValue();
                            gameStateBo.ShowMainMenu = false;
                            break;
                    }
                    break;
                // A mission is going to be started: the current mission of the selected colony
                case "mission":
                    // The mission is taken from the campaign for SelectedColonyID at
                    // CurrentMissionNr, so both must already be set, for example by the
                    // SetVariableValue command with selectedcolony.
                    gameInfo.SelectedMap = modHandler.CampaignHandler.GetCampaignByColony(gameInfo.SelectedColonyID).GetMissionByNr(gameInfo.CurrentMissionNr).FileName;
                    gameStateBo.ShowMainMenu = false;
                    break;
                // A colonygame is going to be started: the one selected in the list Parameter3,
                // or no map when nothing is selected
                case "colonygame":
                    string colonyGameNr = InterfaceHandler.GetListById(eventt.Parameter3).GetSelectedValue();
                    // An empty selection yields an empty map name but still hides the main menu.
                    // Otherwise the selected value must parse as an int, or int.Parse throws.
                    gameInfo.SelectedMap = colonyGameNr == "" ? "" : modHandler.ColonyGamesHandler.GetColonyGameByNr(int.Parse(colonyGameNr)).FileName;
                    gameStateBo.ShowMainMenu = false;
                    break;
                // The mainmenu should be shown
                case "mainmenu":
                    gameStateBo.ShowMainMenu = true;
                    break;
            }
        }
        
        /// <summary>
        /// Loads a check box's Selected state from the game-settings variable named by Parameter3.
        /// Boolean.Parse accepts "True" or "False" in any case and throws on anything else.
        /// </summary>
        public static void DoSetSelectionCommand(EventBO eventt, GameSettingsBO gameSettings)
        {
            switch (eventt.Parameter1)
            {
                case "checkbox":
                    InterfaceHandler.GetCheckBoxById(eventt.Parameter2).Selected =
                        Boolean.Parse(gameSettings.GetVariableByName(eventt.Parameter3));
                    break;
            }
        }
        
        /// <summary>
        /// Only "GamePreferences" saves; other Parameter1 values save nothing.
        /// </summary>
        public static void DoSaveCommand(EventBO eventt, GameSettingsBO gameSettings)
        {
            switch (eventt.Parameter1)
            {
                case "GamePreferences":
                    gameSettings.Save();
                    break;
            }
        }
        
        /// <summary>
        /// Adds Parameter3, parsed as an int, to the setting named by Parameter2 and caps the
        /// result at 10. A GameSpeed of 9 raised by 3 becomes 12, then 10. The gameinfo branch does
        /// nothing.
        /// </summary>
        public static void DoIncreaseVariableValue(EventBO eventt, GameInfoBO gameInfo, GameSettingsBO gameSettings)
        {
            switch (eventt.Parameter1)
            {
                case "gameinfo":
                    break;
                case "gamesettings":
                    switch (eventt.Parameter2)
                    {
                        case "gamespeed":
                            gameSettings.GameSpeed = gameSettings.GameSpeed + Int32.Parse(eventt.Parameter3);
                            if (gameSettings.GameSpeed > 10)
                                gameSettings.GameSpeed = 10;
                            break;
                        case "scrollspeed":
                            gameSettings.ScrollSpeed = gameSettings.ScrollSpeed + Int32.Parse(eventt.Parameter3);
                            if (gameSettings.ScrollSpeed > 10)
                                gameSettings.ScrollSpeed = 10;
                            break;
                        case "volume":
                            gameSettings.Volume = gameSettings.Volume + Int32.Parse(eventt.Parameter3);
                            if (gameSettings.Volume > 10)
                                gameSettings.Volume = 10;
                            break;
                    }
                    break;
            }
        }
        
        /// <summary>
        /// This mirrors the increase: it subtracts and floors the result at 0. A Volume of 2
        /// lowered by 5 becomes -3, then 0.
        /// </summary>
        public static void DoDecreaseVariableValue(EventBO eventt, GameInfoBO gameInfo, GameSettingsBO gameSettings)
        {
            switch (eventt.Parameter1)
            {
                case "gameinfo":
                    break;
                case "gamesettings":
                    switch (eventt.Parameter2)
                    {
                        case "gamespeed":
                            gameSettings.GameSpeed = gameSettings.GameSpeed - Int32.Parse(eventt.Parameter3);
                            if (gameSettings.GameSpeed < 0)
                                gameSettings.GameSpeed = 0;
                            break;
                        case "scrollspeed":
                            gameSettings.ScrollSpeed = gameSettings.ScrollSpeed - Int32.Parse(eventt.Parameter3);
                            if (gameSettings.ScrollSpeed < 0)
                                gameSettings.ScrollSpeed = 0;
                            break;
                        case "volume":
                            gameSettings.Volume = gameSettings.Volume - Int32.Parse(eventt.Parameter3);
                            if (gameSettings.Volume < 0)
                                gameSettings.Volume = 0;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Only clears GameIsRunning; the event's parameters are not read.
        /// </summary>
        public static void DoQuitCommand(EventBO eventt, GameStateBO gameStateBo)
        {
            gameStateBo.GameIsRunning = false;
        }

        /// <summary>
        /// Makes the interface with id Parameter2 visible, so Draw2D, DrawText and CheckEvents
        /// include it from then on.
        /// </summary>
        public static void DoShowCommand(EventBO eventt)
        {
            switch (eventt.Parameter1)
            {
                case "interface":
                    InterfaceHandler.GetInterfaceById(eventt.Parameter2).Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Hides interface Parameter2, while its components keep their own Visible flags.
        /// </summary>
        public static void DoHideCommand(EventBO eventt)
        {
            switch (eventt.Parameter1)
            {
                case "interface":
                    InterfaceHandler.GetInterfaceById(eventt.Parameter2).Visible = false;
                    break;
            }         
        }

        /// <summary>
        /// Hides every interface in group Parameter2. A Show placed after it in the same event list
        /// brings one of them back.
        /// </summary>
        public static void DoHideGroupCommand(EventBO eventt)
        {
            switch (eventt.Parameter1)
            {
                case "group":
                    List<InterfaceBO> groupList = InterfaceHandler.GetGroupById(eventt.Parameter2);
                    for(int i = 0; i < groupList.Count; i++)
                    {
                        groupList[i].Visible = false;
                    }
                    break;
            }         
        }
        
        /// <summary>
        /// For radio buttons, clicking a selected one clears it and its group, leaving none
        /// selected. Clicking an unselected one clears the group and then selects it. Check boxes
        /// simply toggle.
        /// </summary>
        public static void DoChangeSelectionCommand(EventBO eventt)
        {
            switch (eventt.Parameter1)
            {
                case "radiobutton":
                    if (InterfaceHandler.GetRadioButtonById(eventt.Parameter2).Selected)
                    {
                        InterfaceHandler.GetRadioButtonById(eventt.Parameter2).Selected = false;
                        // Unselect all other radio buttons in the same group
                        List<RadioButtonBO> lstofRadioButtonsInGroup = InterfaceHandler.GetRadioButtonGroupById(InterfaceHandler.GetRadioButtonById(eventt.Parameter2).Group);
                        for (int i = 0; i < lstofRadioButtonsInGroup.Count; i++)
                        {
                            lstofRadioButtonsInGroup[i].Selected = false;
                        }
                    }
                    else
                    {
                        // Unselect all other radio buttons in the same group
                        List<RadioButtonBO> lstofRadioButtonsInGroup = InterfaceHandler.GetRadioButtonGroupById(InterfaceHandler.GetRadioButtonById(eventt.Parameter2).Group);
                        // The group is cleared first and the button selected last, so it ends up
                        // selected whether or not the group list contains it.
                        for (int i = 0; i < lstofRadioButtonsInGroup.Count; i++)
                        {
                            lstofRadioButtonsInGroup[i].Selected = false;
                        }
                        // Select this radiobutton
                        InterfaceHandler.GetRadioButtonById(eventt.Parameter2).Selected = true;
                    }
                    break;
                case "checkbox":
                    if (InterfaceHandler.GetCheckBoxById(eventt.Parameter2).Selected)
                    {
                        InterfaceHandler.GetCheckBoxById(eventt.Parameter2).Selected = false;
                    }
                    else
                    {
                        InterfaceHandler.GetCheckBoxById(eventt.Parameter2).Selected = true;
                    }
                    break;
            }         
        }

        /// <summary>
        /// Appends an item to list Parameter2, built from Parameter3, plus Parameter4 when
        /// Parameter4 is not empty. The list's existing items and their selection are kept.
        /// </summary>
        public static void DoAddToCommand(EventBO eventt)
        {
            switch (eventt.Parameter1)
            {
                case "list":
                    if (eventt.Parameter4 == "")
                    {
                        InterfaceHandler.GetListById(eventt.Parameter2).LstItems.Add(new ListItemBO(eventt.Parameter3));
                    }
                    else
                        InterfaceHandler.GetListById(eventt.Parameter2).LstItems.Add(new ListItemBO(eventt.Parameter3, eventt.Parameter4));
                    break;
            }
        }
        
        /// <summary>
        /// Empties either the items of list Parameter2 or the text of text box Parameter2.
        /// </summary>
        public static void DoClearCommand(EventBO eventt)
        {
            switch (eventt.Parameter1)
            {
                case "list":
                    InterfaceHandler.GetListById(eventt.Parameter2).LstItems.Clear();
                    break;
                case "textbox":
                    // Clearing leaves TextIsWrapped unchanged, which does not matter for an empty
                    // string.
                    InterfaceHandler.GetTextBoxById(eventt.Parameter2).Text = "";
                    break;
            }            
        }        

        /// <summary>
        /// Asks the current mission of the selected colony to add its objectives to the interface.
        /// </summary>
        public static void DoAddToInterfaceCommand(EventBO eventt, GameInfoBO gameInfo, ModHandler modHandler)
        {
            switch (eventt.Parameter1)
            {
                case "missionobjectives":
                    modHandler.CampaignHandler.GetCampaignByColony(gameInfo.SelectedColonyID).GetMissionByNr(gameInfo.CurrentMissionNr).AddMissionObjectivesToInterface();
                    break;
            }      
        }
        
        /// <summary>
        /// Looks up variable Parameter4 in game info, then game settings, then the current mission,
        /// moving on while a lookup returns the text "not found". Every occurrence of Parameter3 in
        /// the target's Text is then replaced by that value. Once replaced, the placeholder is
        /// gone, so repeating the command changes nothing until RestoreText brings back
        /// OriginalText.
        /// </summary>
        public static void DoReplaceStringCommand(EventBO eventt, GameInfoBO gameInfo, GameSettingsBO gameSettings, 
            ModHandler modHandler)
        {
            // Get the replacement for the variable
            string replacement;
            replacement = gameInfo.GetVariableByName(eventt.Parameter4);
            if (replacement == "not found")
            {
                replacement = gameSettings.GetVariableByName(eventt.Parameter4);
            }
            if (replacement == "not found")
            {
                // The mission lookup runs only when neither earlier source knows the name, and it
                // needs a valid selected colony and mission number. Whatever it returns is used,
                // even "not found".
                replacement = modHandler.CampaignHandler.GetCampaignByColony(gameInfo.SelectedColonyID).GetMissionByNr(gameInfo.CurrentMissionNr).GetVariableByName(eventt.Parameter4);
            }
            // Replace the string          
            switch (eventt.Parameter1)
            {
                case "label":
                    // For example, Text "Speed: N" with Parameter3 "N" and a value of 5 becomes
                    // "Speed: 5".
                    InterfaceHandler.GetLabelById(eventt.Parameter2).Text =
                    InterfaceHandler.GetLabelById(eventt.Parameter2).Text.Replace(eventt.Parameter3, replacement);
                    break;
                case "button":
                    InterfaceHandler.GetButtonById(eventt.Parameter2).Text =
                    InterfaceHandler.GetButtonById(eventt.Parameter2).Text.Replace(eventt.Parameter3, replacement);
                    break;
                case "textbox":
                    // The line breaks of an earlier wrap are taken out, and the flag is cleared so
                    // the next draw wraps the replaced text afresh.
                    InterfaceHandler.GetTextBoxById(eventt.Parameter2).Text =
                    InterfaceHandler.GetTextBoxById(eventt.Parameter2).Text.Replace(System.Environment.NewLine, "").Replace(eventt.Parameter3, replacement);
                    InterfaceHandler.GetTextBoxById(eventt.Parameter2).TextIsWrapped = false;
                    break;
            }
        }
        
        /// <summary>
        /// Puts OriginalText back as Text, undoing every ReplaceString applied since.
        /// </summary>
        public static void DoRestoreTextCommand(EventBO eventt)
        {
            switch (eventt.Parameter1)
            {
                case "label":
                    InterfaceHandler.GetLabelById(eventt.Parameter2).Text =
                    InterfaceHandler.GetLabelById(eventt.Parameter2).OriginalText;
                    break;
                case "button":
                    InterfaceHandler.GetButtonById(eventt.Parameter2).Text =
                    InterfaceHandler.GetButtonById(eventt.Parameter2).OriginalText;
                    break;
                case "textbox":
                    // The loaded text is unwrapped, so the next draw wraps it again.
                    InterfaceHandler.GetTextBoxById(eventt.Parameter2).Text =
                    InterfaceHandler.GetTextBoxById(eventt.Parameter2).OriginalText;
                    InterfaceHandler.GetTextBoxById(eventt.Parameter2).TextIsWrapped = false;
                    break;
            }
        }
        
        /// <summary>
        /// Parameter1 picks the target object and Parameter2 the value within it; any other
        /// Parameter1 does nothing.
        /// </summary>
        public static void DoSetVariableValueCommand(EventBO eventt, GameInfoBO gameInfo, GameSettingsBO gameSettings)
        {
            switch (eventt.Parameter1)
            {
                case "gameinfo":
                    DoSetGameInfoValueCommand(eventt, gameInfo);
                    break;
                case "gamesettings":
                    DoSetGameSettingsValueCommand(eventt, gameSettings);
                    break;
            }
        }
        
        /// <summary>
        /// selectedcolony must be an integer string, or int.Parse throws. difficultylevel is stored
        /// exactly as given.
        /// </summary>
        public static void DoSetGameInfoValueCommand(EventBO eventt, GameInfoBO gameInfo)
        {
            switch (eventt.Parameter2)
            {
                case "selectedcolony":
                    gameInfo.SelectedColonyID = int.Parse(eventt.Parameter3);
                    break;
                case "difficultylevel":
                    gameInfo.DifficultyLevel = eventt.Parameter3;
                    break;
            }          
        }

        /// <summary>
        /// Each key sets one boolean setting. It reads check box Parameter4 when Parameter3 is
        /// "GetValueFromCheckbox", and otherwise parses Parameter3 with Boolean.Parse, which throws
        /// on anything but "True" or "False". Keys must match the data exactly, spelled as written
        /// here.
        /// </summary>
        public static void DoSetGameSettingsValueCommand(EventBO eventt, GameSettingsBO gameSettings)
        {
            switch (eventt.Parameter2)
            {
                // General
                case "playintroaviatstarup":                    
                    if(eventt.Parameter3 == "GetValueFromCheckbox")
                    {
                        gameSettings.PlayIntroAviAtStartup = InterfaceHandler.GetCheckBoxById(eventt.Parameter4).Selected;
                    }
                    else
                    {
                        gameSettings.PlayIntroAviAtStartup = Boolean.Parse(eventt.Parameter3);
                    }
                    break;
                case "computeroverlay":
                    if (eventt.Parameter3 == "GetValueFromCheckbox")
                    {
                        gameSettings.ComputerOverlay = InterfaceHandler.GetCheckBoxById(eventt.Parameter4).Selected;
                    }
                    else
                    {
                        gameSettings.ComputerOverlay = Boolean.Parse(eventt.Parameter3);
                    }
                    break;
                 case "ambientanimations":
                    if (eventt.Parameter3 == "GetValueFromCheckbox")
                    {
                        gameSettings.AmbientAnimations = InterfaceHandler.GetCheckBoxById(eventt.Parameter4).Selected;
                    }
                    else
                    {
                        gameSettings.AmbientAnimations = Boolean.Parse(eventt.Parameter3);
                    }
                    break;
                 case "showcompletedobjectives":
                    if (eventt.Parameter3 == "GetValueFromCheckbox")
                    {
                        gameSettings.ShowCompletedObjectives = InterfaceHandler.GetCheckBoxById(eventt.Parameter4).Selected;
                    }
                    else
                    {
                        gameSettings.ShowCompletedObjectives = Boolean.Parse(eventt.Parameter3);
                    }
                    break;

                // Graphics
                case "structureshadows":
                    if (eventt.Parameter3 == "GetValueFromCheckbox")
                    {
                        gameSettings.StructureShadows = InterfaceHandler.GetCheckBoxById(eventt.Parameter4).Selected;
                    }
                    else
                    {
                        gameSettings.StructureShadows = Boolean.Parse(eventt.Parameter3);
                    }
                    break;
                case "unitshadows":
                    if (eventt.Parameter3 == "GetValueFromCheckbox")
                    {
                        gameSettings.UnitShadows = InterfaceHandler.GetCheckBoxById(eventt.Parameter4).Selected;
                    }
                    else
                    {
                        gameSettings.UnitShadows = Boolean.Parse(eventt.Parameter3);
                    }
                    break;

                // Sound
                case "playsoundeffects":
                    if (eventt.Parameter3 == "GetValueFromCheckbox")
                    {
                        gameSettings.PlaySoundEffects = InterfaceHandler.GetCheckBoxById(eventt.Parameter4).Selected;
                    }
                    else
                    {
                        gameSettings.PlaySoundEffects = Boolean.Parse(eventt.Parameter3);
                    }
                    break;
                case "playmusic":
                    if (eventt.Parameter3 == "GetValueFromCheckbox")
                    {
                        gameSettings.PlayMusic = InterfaceHandler.GetCheckBoxById(eventt.Parameter4).Selected;
                    }
                    else
                    {
                        gameSettings.PlayMusic = Boolean.Parse(eventt.Parameter3);
                    }
                    break;
            }
        }
                       
        // Check wether the cursor is over a button
        public static bool CheckIsOverButton(float x, float y, float x2, float y2, int iMx, int iMy)
        {
            // Returns true only when the mouse lies strictly inside the rectangle on both axes.
            // For x 100 and x2 200, a mouse x from 101 to 199 hits, while 100 or 200 misses. The
            // corners must be ordered with x below x2 and y below y2, or nothing can hit.
            bool isOverButton = false;

		    if(iMx > x)
		    {
				if(iMx < x2)
				{
					if(iMy > y)
					{
						if(iMy < y2)
						{
							isOverButton = true;
						}
					}
				}
		    }
		    return isOverButton;
        }

        /// <summary>
        /// Breaks text into lines no wider than maxWidth where possible, joined with
        /// Environment.NewLine, and returns the text unchanged if it already fits. Words are placed
        /// greedily: each goes on the current line if the measured line still fits or is empty. So
        /// a word wider than maxWidth gets a line of its own.
        /// </summary>
        public static string WordWrapText(TVScreen2DText screenText, string text, int font, float maxWidth)
        {
            float newtextWidth = 0;
            float newtextHeight = 0;

            screenText.TextureFont_GetTextSize(text, font, ref newtextWidth, ref newtextHeight);
            // The measured width is rounded to a whole number before the comparison, so a width of
            // 780.4 still fits a maxWidth of 780.
            if (Convert.ToInt64(newtextWidth) > maxWidth)
            {
                string oldtext = null;
                string newtext = null;
                // Putting a [*] marker after each space and splitting on the marker keeps the
                // space at the end of each word. "one two three" becomes "one ", "two " and
                // "three".
                text = text.Replace(" ", " [*]");
                string[] allParts = text.Split(new string[] { "[*]" }, StringSplitOptions.RemoveEmptyEntries);

                // The index advances only when a word is placed. If a word does not fit, the line
                // is ended and the same word is tried again on the empty line, where the
                // IsNullOrEmpty test guarantees it goes in, so the loop always ends.
                for (int i = 0; i <= allParts.GetUpperBound(0); )
                {
                    string testText = newtext + allParts[i];
                    // Figure out if this string *plus* the text already put on
                    // the line is going to be too long.
                    screenText.TextureFont_GetTextSize(testText, font, ref newtextWidth, ref newtextHeight);
                    // Because words keep their trailing space, the measured width includes the
                    // space after the line's last word.
                    if (Convert.ToInt32(newtextWidth) <= maxWidth || string.IsNullOrEmpty(newtext))
                    {
                        // It will fit on the line, or it is too long for any line.
                        newtext += allParts[i];
                        i = i + 1;
                    }
                    else
                    {
                        // It won't fit.  Start a new line.
                        oldtext = oldtext + newtext + System.Environment.NewLine;
                        // Each finished line keeps its last word's trailing space before the line
                        // break.
                        newtext = "";
                    }
                }

                // The last line is appended without a trailing line break.
                oldtext += newtext;
                return oldtext;
            }
            else
            {
                return text;
            }
        }
    }
}
