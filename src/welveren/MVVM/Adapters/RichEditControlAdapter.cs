using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using System;
using System.Collections.Generic;
using System.ComponentModel; // For PropertyChangedEventArgs
using System.Drawing;
using System.Linq;
using System.Windows.Forms; // For KeyPressEventArgs, MouseEventArgs
using Toolkit.Expressions;
using welveren.MVVM.Models;
using Point = System.Drawing.Point;


namespace welveren.MVVM.Adapters
{
    /// <summary>
    /// Binds a RichEditControl to an ExpressionEditorViewModel: mirrors text both ways, draws the
    /// error underline and label, auto-pairs and skips brackets and quotes, highlights matching
    /// pairs and supplies hover tooltips.
    /// </summary>
    public sealed class RichEditControlAdapter : IDisposable
    {
        private const string BracketHighlightStyleName = "BracketHighlight"; // e.g., a light highlight style
        private readonly ExpressionEditorViewModel _viewModel;
        private readonly RichEditControl _richEditControl;
        private readonly LabelControl _errorLabel; // Optional label for error message summary
        private readonly ToolTipController _toolTipController;
        private readonly ExpressionParser _twinParser;
        private readonly Func<string, string> _tooltipProvider;
        private bool _disposed = false;
        private DocumentRange _currentErrorRange = null; // Track the range currently highlighted
        // Store the ranges of the two highlighted brackets
        private DocumentRange _highlightedBracketRange1 = null;
        private DocumentRange _highlightedBracketRange2 = null;
        // Opening characters that get an automatic closing partner
        private readonly Dictionary<char, char> _pairedChars = new Dictionary<char, char>
        {
            { '(', ')' },
            { '[', ']' },
            { '"', '"' }
        };

        public RichEditControlAdapter(ExpressionEditorViewModel viewModel,
                                           RichEditControl richEditControl,
                                           LabelControl errorLabel = null,
                                           ToolTipController toolTipController = null,
                                           Func<string, string> tooltipProvider = null)
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            _richEditControl = richEditControl ?? throw new ArgumentNullException(nameof(richEditControl));
            _errorLabel = errorLabel; // Store the label control
            _toolTipController = toolTipController; // Can be null if no tooltips needed
            _tooltipProvider = tooltipProvider; // Can be null if no identifier info needed/available
            // A separate parser used for tokenizing and trial parses while typing, so those calls
            // never touch the view model's parser or its state.
            _twinParser = new ExpressionParser();

            // Copies the view model's function types so the twin tokenizes and validates the same
            // names as the view model's parser.
            _twinParser.FunctionTypes.Clear();
            foreach (var tp in viewModel.FunctionTypes)
                _twinParser.FunctionTypes.Add(tp);
            // 1. Initialize RichEdit with ViewModel's text
            _richEditControl.TextChanged -= OnRichEditTextChanged;
            _richEditControl.Text = _viewModel.ExpressionText;
            _richEditControl.TextChanged += OnRichEditTextChanged;

            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            _richEditControl.KeyPress += OnRichEditKeyPress;
            _richEditControl.SelectionChanged += OnRichEditSelectionChanged;

            // Subscribe to tooltip provider only if controller was provided
            if (_toolTipController != null)
            {
                _toolTipController.GetActiveObjectInfo += OnToolTipControllerGetActiveObjectInfo;
            }

            // Style the error label
            if (_errorLabel != null)
            {
                _errorLabel.Appearance.ForeColor = Color.Red; // Make label text red
            }
            InitializeBracketHighlightStyle();
            UpdateErrorDisplay(); // Initial state: clear label, error underline
        }
        /// <summary>
        /// Order matters: a trial parse first, then skipping over an existing closer, then
        /// inserting a pair; each step that handles the key returns early.
        /// </summary>
        private void OnRichEditKeyPress(object sender, KeyPressEventArgs e)
        {
            Document document = _richEditControl.Document;
            // While the expression is invalid, type the character plainly if that alone makes it valid
            if (this._pairedChars.ContainsKey(e.KeyChar) && !_viewModel.IsValid)
            {
                // Example: text "f(a" with the caret at 3 and ')' typed gives "f(a)"; if that
                // parses, the key is left unhandled and the control inserts the single character.
                int pos = document.CaretPosition.ToInt();
                string trialText = document.Text.Insert(pos, e.KeyChar.ToString());
                try
                {
                    _twinParser.Analyze(trialText, _viewModel.ConstantInfoProvider ?? (name => null));
                    return;
                }
                catch (ExpressionParser.ExpressionException)
                {
                    // Still invalid: continue with skipping / auto-pairing below
                }
            }

            // --- Auto-Skip Closing Bracket/Parenthesis ---

            // Only consider ')' and ']'
            if (e.KeyChar == ')' || e.KeyChar == ']')
            {
                int caretPos = document.CaretPosition.ToInt(); // <<< Get current position

                // Check if text is selected
                bool hasSelection = document.Selection.Length > 0;

                // The range of one character is only created when a character exists after the
                // caret, so caretPos + 1 never exceeds the document length.
                if (!hasSelection && caretPos < ((SubDocument)document).Length) // Check if character exists after caret
                {
                    // Get the character immediately after the caret
                    string charAfterCaret = ((SubDocument)document).GetText(((SubDocument)document).CreateRange(caretPos, 1));

                    // --- Condition: Is the character after the caret the one being typed? ---
                    // This handles cases like "| )" -> typing ")"
                    if (charAfterCaret.Length > 0 && charAfterCaret[0] == e.KeyChar)
                    {
                        // Moves past the existing closer instead of inserting a duplicate, so
                        // "f(a|)" plus ')' gives "f(a)|".
                        document.CaretPosition = ((SubDocument)document).CreatePosition(caretPos + 1);

                        // Suppress the default behavior (inserting the character again)
                        e.Handled = true;
                        return; // Stop processing further
                    }
                }
            }
            
            // Handle " quote: skip over the closing quote if the caret is inside an open quote
            if (e.KeyChar == '"')
            {
                int caretPos = document.CaretPosition.ToInt(); // <<< Get current position

                // Check if text is selected
                bool hasSelection = document.Selection.Length > 0;

                if (!hasSelection && caretPos < ((SubDocument)document).Length) // Check if character exists after caret
                {
                    // Get the character immediately after the caret
                    string charAfterCaret = ((SubDocument)document).GetText(((SubDocument)document).CreateRange(caretPos, 1));

                    // --- Condition: Is the character after the caret the one being typed? ---
                    if (charAfterCaret.Length > 0 && charAfterCaret[0] == e.KeyChar)
                    {
                        // get list of tokens
                        // only skip when the caret is inside a quote that is still open
                        List<ExpressionParser.Token> tokens = _twinParser.ParseToTokens(document.Text);
                        // A quote is skipped only when more quotes opened than closed before the
                        // caret, i.e. the caret is inside an open string; otherwise a new pair is
                        // inserted.
                        int prevOpenQuotesCount = tokens.Count(t => t.Type == ExpressionParser.TokenType.OpenQuote && t.Position < caretPos);
                        int prevClosedQuotesCount = tokens.Count(t => t.Type == ExpressionParser.TokenType.CloseQuote && t.Position < caretPos);
                        if (prevOpenQuotesCount - prevClosedQuotesCount > 0)
                        {
                            document.CaretPosition = ((SubDocument)document).CreatePosition(caretPos + 1);

                            // Suppress the default behavior (inserting the character again)
                            e.Handled = true;
                            return; // Stop processing further
                        }
                        
                    }
                }
            }
            // 1. Check if the typed character is one we handle for pairing
           
            if (!_pairedChars.TryGetValue(e.KeyChar, out char closingChar))
            {
                // Keys other than '(', '[' and '"' fall through to the control's default handling.
                return; // Not a character we handle for pairing
            }

            // 2. Suppress the default character input
            e.Handled = true;

            // --- 3. Perform modification programmatically using DocumentRange ---

            ((SubDocument)document).BeginUpdate();
            try
            {
                // Get the current selection range.
                // If caret only, this range has Length 0 and starts/ends at the caret position.
                DocumentRange currentRange = document.Selection;
                string replacementText;
                int finalCaretPos;

                // With a selection the text is wrapped: selection "ab" with '(' typed becomes
                // "(ab)", and "ab" stays selected.
                if (currentRange.Length > 0) // --- WRAPPING SELECTED TEXT ---
                {
                    // Get the selected text
                    string selectedText = ((SubDocument)document).GetText(currentRange);

                    int contentStartOffset = currentRange.Start.ToInt();
                    int contentLength = currentRange.Length;

                    // Check if the selection reaches the end of the document content
                    bool isWrappingToDocumentEnd = contentLength > 0 && contentStartOffset + contentLength == ((SubDocument)document).Length;

                    // Construct replacement: OpeningChar + SelectedText + ClosingChar
                    replacementText = $"{e.KeyChar}{selectedText}{closingChar}";
                    
                    // Replace the selection with the new text
                    ((SubDocument)document).Replace(currentRange, replacementText);

                    // The opening char now sits at the original selection start,
                    // so the wrapped text starts one position later.
                    int newSelectionStart = contentStartOffset + 1;
                    int newSelectionLength = contentLength;

                    // When the selection ran to the end, the selection length is reduced by one;
                    // example: "ab" at 0..2 in a two-character document gives "(ab)" with the
                    // range (1, 1).
                    if (isWrappingToDocumentEnd)
                    {
                        newSelectionLength--;
                    }
                    // Set the selection to cover *only* the selectedText part, It doesn't move caret position
                    document.Selection = ((SubDocument)document).CreateRange(
                        newSelectionStart,
                        newSelectionLength
                    );
                    
                    // End of wrapping case
                }
                else // --- NO SELECTION / INSERTING PAIR AT CARET ---
                {
                    // Get the current caret position
                    DocumentPosition insertPos = document.CaretPosition;
                    int offsetBeforeInsertion = insertPos.ToInt(); // Position of caret before inserting the pair

                    // Construct the text to insert: OpeningChar + ClosingChar
                    string insertText = $"{e.KeyChar}{closingChar}";

                    // Insert the pair at the caret position
                    ((SubDocument)document).InsertText(insertPos, insertText);

                    // Position the caret between the inserted characters
                    // It should be after the first char (e.KeyChar) which is at insertPos
                    finalCaretPos = offsetBeforeInsertion + 1;
                    document.CaretPosition = ((SubDocument)document).CreatePosition(finalCaretPos);
                    
                    // End of no selection case
                }
            }
            finally
            {
                // Ensure update is ended regardless of outcome
                ((SubDocument)document).EndUpdate();
            }
        }

        private void OnRichEditSelectionChanged(object sender, EventArgs e)
        {
            // Update bracket highlighting when selection/caret moves
            UpdateBracketHighlighting();
        }
        /// <summary>
        /// Highlighting is cleared on every caret move before the new pair is looked up, so at most
        /// two ranges are ever highlighted.
        /// </summary>
        private void UpdateBracketHighlighting()
        {
            // 1. Clear previous highlighting
            ClearBracketHighlighting();

            Document document = _richEditControl.Document;
            string text = document.Text;
            int caretPosition = document.CaretPosition.ToInt();

            if (string.IsNullOrEmpty(text))
            {
                return; // Nothing to do
            }

            // 2. Parse tokens (handle potential errors)
            List<ExpressionParser.Token> tokens;
            try
            {
                tokens = _twinParser.ParseToTokens(text);
            }
            catch (ExpressionParser.ExpressionException)
            {
                // If tokenizing fails, nothing is highlighted, and the highlight cleared above
                // stays cleared.
                return; // Cannot highlight if parsing fails
            }

            
            // 3. Find the index of the relevant token
            var tokenTypes = new[] { ExpressionParser.TokenType.OpenParen, ExpressionParser.TokenType.CloseParen,
                              ExpressionParser.TokenType.OpenBracket, ExpressionParser.TokenType.CloseBracket,ExpressionParser.TokenType.OpenQuote, ExpressionParser.TokenType.CloseQuote };

            int? relevantTokenIndex = FindTokenIndexNear(tokens, caretPosition, tokenTypes);

            // 4. If a relevant token type found, find its match and highlight
            if (relevantTokenIndex.HasValue)
            {
                int? matchingTokenIndex = FindMatchingPairToken(tokens, relevantTokenIndex.Value);

                if (matchingTokenIndex.HasValue)
                {
                    ApplyBracketHighlight(tokens[relevantTokenIndex.Value], tokens[matchingTokenIndex.Value]);
                }
            }
        }

        /// <summary>
        /// A bracket just before the caret wins over one just after, so in "()|(" the ')' is
        /// chosen.
        /// </summary>
        private int? FindTokenIndexNear(List<ExpressionParser.Token> tokens, int charPosition, ExpressionParser.TokenType[] relevantTypes)
        {
            // Prefer token is at or immediately before caret
            int? indexBefore = FindTokenIndexAt(tokens, charPosition - 1);
            if (indexBefore.HasValue && relevantTypes.Contains(tokens[indexBefore.Value].Type))
            {
                return indexBefore; // Found preferred bracket before caret
            }

            // Fallback: Check if token is immediately after caret
            int? indexAt = FindTokenIndexAt(tokens, charPosition);
            if (indexAt.HasValue && relevantTypes.Contains(tokens[indexAt.Value].Type))
            {
                return indexAt; // Found bracket after caret
            }

            return null; // No relevant token found near caret
        }

        /// <summary>
        /// Returns null for negative positions, which happens when the caret is at 0 and the
        /// position before it is checked.
        /// </summary>
        private int? FindTokenIndexAt(List<ExpressionParser.Token> tokens, int charPosition)
        {
            if (charPosition < 0) return null;
            // Use reverse loop to find tokens potentially overlapping charPosition
            for (int i = tokens.Count - 1; i >= 0; i--)
            {
                var token = tokens[i];
                // Check if charPosition is within the token's span
                if (charPosition >= token.Position && charPosition < (token.Position + token.Length))
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the index of the partner token, counting nesting of the same pair type only;
        /// other pair types are ignored, so mixed nesting like "([)]" still matches by type. Null
        /// when unbalanced.
        /// </summary>
        private int? FindMatchingPairToken(List<ExpressionParser.Token> tokens, int startIndex)
        {
            var startToken = tokens[startIndex];
            var pairMap = new Dictionary<ExpressionParser.TokenType, ExpressionParser.TokenType> {
                { ExpressionParser.TokenType.OpenParen, ExpressionParser.TokenType.CloseParen },
                { ExpressionParser.TokenType.OpenBracket, ExpressionParser.TokenType.CloseBracket },
                {ExpressionParser.TokenType.OpenQuote, ExpressionParser.TokenType.CloseQuote}
            };

            // Case 1: Starting token is an Opening type (Paren, Bracket or Quote)
            if (pairMap.TryGetValue(startToken.Type, out var closingType))
            {
                int level = 0;
                // Scan forward from the opening token
                for (int i = startIndex + 1; i < tokens.Count; i++)
                {
                    var currentToken = tokens[i];

                    // Example: tokens "( ( ) )" starting at 0: the second '(' raises level to 1,
                    // the first ')' lowers it to 0, and the last ')' is returned.
                    if (currentToken.Type == startToken.Type) // Found nested opening
                    {
                        level++;
                    }
                    else if (currentToken.Type == closingType) // Found potential match
                    {
                        if (level == 0) // Found the matching closing bracket at the same level
                        {
                            return i;
                        }
                        else // This closing bracket belongs to a nested pair
                        {
                            level--;
                        }
                    }
                }
            }
            // Case 2: Starting token is a Closing type (Paren, Bracket or Quote)
            else if (pairMap.ContainsValue(startToken.Type))
            {
                // Find the corresponding opening type
                var openingType = pairMap.First(kvp => kvp.Value == startToken.Type).Key;
                int level = 0; // Level counts pairs *between* start and current token

                // Scan backward from the token *before* the start index
                for (int i = startIndex - 1; i >= 0; i--)
                {
                    var currentToken = tokens[i];

                    if (currentToken.Type == startToken.Type) // Found another closing
                    {
                        level++; // We are looking for an opening for an inner closing bracket
                    }
                    else if (currentToken.Type == openingType) // Found potential match
                    {
                        if (level == 0) // Found the opening token at the same level
                        {
                            return i; // Return index of opening token
                        }
                        else // This opening token belongs to a pair found during backward scan
                        {
                            level--; // Found the opening for one of the inner closing brackets
                        }
                    }
                }
            }

            // No match found by scanning
            return null;
        }



        // The ApplyBracketHighlight method 
        private void ApplyBracketHighlight(ExpressionParser.Token token1, ExpressionParser.Token token2)
        {
            Document document = _richEditControl.Document;
            // Highlighting needs the style created by InitializeBracketHighlightStyle; without it
            // nothing is applied and the stored ranges stay null.
            CharacterStyle highlightStyle = document.CharacterStyles[BracketHighlightStyleName];

            if (highlightStyle == null) { /* Style not found */ return; }

            // Create ranges and store them in the instance variables
            _highlightedBracketRange1 = ((SubDocument)document).CreateRange(token1.Position, token1.Length);
            _highlightedBracketRange2 = ((SubDocument)document).CreateRange(token2.Position, token2.Length);

            // Use the helper to apply the style WITHOUT changing selection
            ApplyStyleToRange(_highlightedBracketRange1, highlightStyle);
            ApplyStyleToRange(_highlightedBracketRange2, highlightStyle);
        }

        private void InitializeBracketHighlightStyle()
        {
            Document doc = _richEditControl.Document;
            CharacterStyle highlightStyle = doc.CharacterStyles[BracketHighlightStyleName];
            if (highlightStyle == null) // Create only if it doesn't exist
            {
                // Create a style that is visually similar to selection but distinct
                highlightStyle = doc.CharacterStyles.CreateNew();
                highlightStyle.Name = BracketHighlightStyleName;
                // --- Customize Appearance ---
                highlightStyle.BackColor = Color.LightGray; // Light gray background
                // ---------------------------
                doc.CharacterStyles.Add(highlightStyle);
            }
        }

        /// <summary>
        /// Detached during the handler so the view model round trip and the underline changes do
        /// not re-enter it; reattached in finally unless disposed.
        /// </summary>
        private void OnRichEditTextChanged(object sender, EventArgs e)
        {
            _richEditControl.TextChanged -= OnRichEditTextChanged;
            try
            {
                _viewModel.ExpressionText = _richEditControl.Text;

                // Clear underline from the text after the error range on edit
                Document document = _richEditControl.Document;
                if (_viewModel.ErrorLength > 0)
                {
                    // The characters typed after the error range would take its underline, so the
                    // underline is removed from everything after position + length.
                    int offset = _viewModel.ErrorPosition + _viewModel.ErrorLength;
                    if (offset < ((SubDocument)document).Length)
                    {
                        CharacterProperties cp = ((SubDocument)document).BeginUpdateCharacters(
                            offset,
                            ((SubDocument)document).Length - offset);
                        try
                        {
                            if (cp.Underline != UnderlineType.None)
                            {
                                cp.Underline = UnderlineType.None;
                                cp.UnderlineColor = Color.Empty;
                            }
                            // Leaving here still runs both finally blocks, ending the character
                            // update and reattaching the handler.
                            return;
                        }
                        finally
                        {
                            ((SubDocument)document).EndUpdateCharacters(cp);
                        }
                    }
                }
            }
            finally
            {
                if (!_disposed)
                {
                    _richEditControl.TextChanged -= OnRichEditTextChanged;
                    _richEditControl.TextChanged += OnRichEditTextChanged;
                }
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // React only to changes pushed FROM the ViewModel (e.g., error state)
            // Be mindful of infinite loops if ViewModel reacts to RichEdit changes causing PropertyChanged
            if (e.PropertyName == nameof(ExpressionEditorViewModel.ExpressionText))
            {

                // Update RichEdit text if it differs
                _richEditControl.TextChanged -= OnRichEditTextChanged;
                // Text is compared before assignment so an equal value does not reset the document
                // and its caret.
                if (_richEditControl.Text != _viewModel.ExpressionText)
                {
                    _richEditControl.Text = _viewModel.ExpressionText;
                }

                if (!_disposed)
                {
                    _richEditControl.TextChanged += OnRichEditTextChanged;
                }
            }
            else
            {
                // Any other property change, including one of the several raised per validation,
                // redraws the whole error display.
                UpdateErrorDisplay(); // Apply/clear visual error indicators
            }
        }

        private void ClearBracketHighlighting()
            {
            Document document = _richEditControl.Document;
            // Highlighting is undone by assigning this built-in style, not by restoring what the
            // characters had before.
            CharacterStyle defaultStyle = document.CharacterStyles["Default Paragraph Font"];
            if (defaultStyle == null) { return; }

            // Apply default style to the previously highlighted ranges
            ApplyStyleToRange(_highlightedBracketRange1, defaultStyle);
            ApplyStyleToRange(_highlightedBracketRange2, defaultStyle);

            // Clear the stored ranges
            _highlightedBracketRange1 = null;
            _highlightedBracketRange2 = null;
        }

        // Helper to apply a style to a range
        private void ApplyStyleToRange(DocumentRange range, CharacterStyle style)
        {
            // Null or empty ranges are ignored, so clearing before any highlight exists is
            // harmless.
            if (range != null && range.Length > 0)
            {
                Document document = _richEditControl.Document;
                CharacterProperties cp = ((SubDocument)document).BeginUpdateCharacters(range);
                try
                {
                    cp.Style = style;
                }
                finally { ((SubDocument)document).EndUpdateCharacters(cp); }
            }
        }

        // Update error display using Underline and LabelControl
        private void UpdateErrorDisplay()
        {
            // Clear previous error underline first (calls non-reselecting clear)
            ClearErrorDisplay();

            // The underline was already cleared across the whole document, so a valid state leaves
            // no underline behind.
            if (_viewModel.IsValid)
            {
                // ClearErrorDisplay already hid and cleared the label
                return; // No error, formatting and label are cleared
            }

            // --- Apply Error State ---
            if (_errorLabel != null)
            {
                // Show error text in the separate label
                _errorLabel.Text = _viewModel.ErrorMessage;
                _errorLabel.Visible = true;
            }

            Document document = _richEditControl.Document;
            // Apply visual underline indicator if location is valid
            if (_viewModel.ErrorPosition >= 0 && _viewModel.ErrorLength > 0 && _viewModel.ErrorPosition < ((SubDocument)document).Length)
            {
                int actualLength = Math.Min(_viewModel.ErrorLength, ((SubDocument)document).Length - _viewModel.ErrorPosition);
                _currentErrorRange = ((SubDocument)document).CreateRange(_viewModel.ErrorPosition, actualLength);

                CharacterProperties cp = ((SubDocument)document).BeginUpdateCharacters(_currentErrorRange);
                try
                {
                    // Set Red Underline
                    cp.Underline = UnderlineType.Wave;
                    cp.UnderlineColor = Color.Red;
                    // Do NOT change BackColor or ForeColor for the main error
                }
                finally { ((SubDocument)document).EndUpdateCharacters(cp); }
            }

        }

        // Clear only the error underline visual indicator
        private void ClearErrorDisplay()
        {
            _currentErrorRange = null;

            Document document = _richEditControl.Document;
            // It's safer to clear underline across the whole document before applying new error,
            // ensures no leftover underlines from previous errors if text changed drastically.
            CharacterProperties cp = ((SubDocument)document).BeginUpdateCharacters(((SubDocument)document).Range);
            try
            {
                // Only reset underline properties
                cp.Underline = UnderlineType.None;
                cp.UnderlineColor = Color.Empty;
                // DO NOT TOUCH BackColor/ForeColor here
            }
            finally { ((SubDocument)document).EndUpdateCharacters(cp); }

            if (_errorLabel != null)
            {
                _errorLabel.Visible = false;
                _errorLabel.Text = string.Empty;
            }
            // Hides any tooltip that may still show a previous error message.
            _toolTipController?.HideHint();
        }

        private void OnToolTipControllerGetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.SelectedControl != _richEditControl)
                return;

            // Mouse pixels are converted to document units because GetPositionFromPoint expects
            // document coordinates.
            Point point = DevExpress.Office.Utils.Units.PixelsToDocuments(e.ControlMousePosition, _richEditControl.DpiX, _richEditControl.DpiY);

            DocumentPosition pos = _richEditControl.GetPositionFromPoint(point);

            if (pos is not null)
            {
                // An error tooltip over the underlined range takes priority over identifier help.
                if (this._currentErrorRange != null && !string.IsNullOrEmpty(this._viewModel.ErrorMessage))
                {
                    // --- Check if mouse is over the error range ---
                    if (this._currentErrorRange.Contains(pos))
                    {
                        // Show the ViewModel's ErrorMessage as the tooltip
                        var controlInfo = new ToolTipControlInfo(this._currentErrorRange, _viewModel.ErrorMessage);
                        e.Info = controlInfo;
                        return; // <--- IMPORTANT: Exit after showing error tooltip
                    }
                }

                // Only show a tooltip if the mouse is at or just after an identifier token
                int pos_i = pos.ToInt();
                // The end check is inclusive, so the mouse just after the last character of an
                // identifier still matches it.
                var token = _twinParser.ParseToTokens(_richEditControl.Document.Text).FirstOrDefault(t => t.Position <= pos_i && !(t.Position + t.Length < pos_i));
                if (token.Type == ExpressionParser.TokenType.Identifier)
                {
                    string info = this._tooltipProvider?.Invoke(token.Value);
                    if (info is null)
                        return;
                    var controlInfo = new ToolTipControlInfo(token.Value, info);
                    e.Info = controlInfo;
                }
            }
        }
        // --- Dispose ---
        public void Dispose()
        {
            if (_disposed) return;
            // Set before unsubscribing so a TextChanged handler running now does not reattach
            // itself.
            _disposed = true;
            // Unsubscribe from events

            this._viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            this._richEditControl.TextChanged -= OnRichEditTextChanged;
            this._richEditControl.KeyPress -= OnRichEditKeyPress;
            this._richEditControl.SelectionChanged -= OnRichEditSelectionChanged;


            if (this._toolTipController != null)
            {
                this._toolTipController.GetActiveObjectInfo -= OnToolTipControllerGetActiveObjectInfo;
            }
        }

        /// <summary>
        /// Replaces the selection with the text, then moves the caret by posDelta from where the
        /// replace left it; a negative delta moves it back into the inserted text.
        /// </summary>
        public void InsertText(string text,int posDelta=0)
        {
            Document document = this._richEditControl.Document;
            document.BeginUpdate();
            document.Replace(document.Selection, text);
            document.EndUpdate();
            document.CaretPosition = document.CreatePosition(document.CaretPosition.ToInt()+posDelta);
            _richEditControl.Focus();
                
        }

    }
    }
