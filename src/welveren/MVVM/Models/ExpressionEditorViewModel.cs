/*
 * Holds an expression's text and re-validates it with a parser whenever the text or the constant
 * lookup changes, exposing validity, error message, error position and length, and the analysis
 * result as change-notifying properties. ValidateExpression either clears the error state and
 * stores the analysis, or records the parser's error. Every property setter goes through SetField,
 * so PropertyChanged fires only for values that really change. Listeners therefore get several
 * notifications per edit, in the order the properties are assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Toolkit.Expressions;

namespace welveren.MVVM.Models
{
    public class ExpressionEditorViewModel : INotifyPropertyChanged
    {
        private readonly ExpressionParser _parser;
        private string _expressionText = string.Empty;
        private bool _isValid = true;
        private string _errorMessage = null;
        private int _errorPosition = 0;
        private int _errorLength = 0;
        private ExpressionParser.QueryPlan _analysisResult = null;
        private Func<string, ExpressionParser.ConstantInfo> _constantInfoProvider;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no parser supplied, a default one is created; FunctionTypes is read straight from
        /// this parser.
        /// </summary>
        public ExpressionEditorViewModel(ExpressionParser parser = null)
        {
            // Allow injecting a configured parser, or create a default one.
            _parser = parser ?? new ExpressionParser();
        }

        public ExpressionEditorViewModel(string initialExpression, Func<string, ExpressionParser.ConstantInfo> constantInfoProvider, ExpressionParser parser = null) : this(parser)
        {
            _constantInfoProvider = constantInfoProvider;
            // Goes through the property so validation runs. An empty initial string equals the
            // starting value, so nothing is raised and the defaults (valid, no error) stay; null
            // differs, so it is validated and counts as valid.
            ExpressionText = initialExpression; // Trigger validation on init
        }

        public string ExpressionText
        {
            get { return _expressionText; }
            set
            {
                // Validation runs only when the text actually differs, so assigning the same
                // string again does nothing.
                if (SetField(ref _expressionText, value))
                {
                    ValidateExpression();
                }
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set { SetField(ref _errorMessage, value); }
        }

        public int ErrorPosition
        {
            get { return _errorPosition; }
            private set { SetField(ref _errorPosition, value); }
        }

        public int ErrorLength
        {
            get { return _errorLength; }
            private set { SetField(ref _errorLength, value); }
        }

        public bool IsValid
        {
            get { return _isValid; }
            private set { SetField(ref _isValid, value); }
        }

        public ExpressionParser.QueryPlan AnalysisResult
        {
            get { return _analysisResult; }
            private set { SetField(ref _analysisResult, value); }
        }

        public Func<string, ExpressionParser.ConstantInfo> ConstantInfoProvider
        {
            get { return _constantInfoProvider; }
            set
            {
                if (SetField(ref _constantInfoProvider, value))
                {
                    ValidateExpression();
                }
            }
        }


        public IReadOnlyList<Type> FunctionTypes => _parser.FunctionTypes;

        private void ValidateExpression()
        {
            // Empty or whitespace-only text counts as valid with no error and no analysis.
            if (string.IsNullOrWhiteSpace(_expressionText))
            {
                ResetErrorState();
                IsValid = true;
                return;
            }

            try
            {
                // Attempt to analyze; unknown constants resolve to null when no provider is set.
                var analysis = _parser.Analyze(_expressionText, _constantInfoProvider ?? ((string name) => null));
                // ResetErrorState also nulls AnalysisResult before the new analysis is stored, so
                // listeners may see it go null first.
                ResetErrorState();
                IsValid = true;
                AnalysisResult = analysis;
            }
            catch (ExpressionParser.ExpressionException ex)
            {
                // IsValid changes before the error fields, so a listener reacting to IsValid still
                // reads the previous message, position and length.
                IsValid = false;
                ErrorMessage = ex.Message;
                ErrorPosition = ex.Position;
                ErrorLength = ex.Length;
                AnalysisResult = null; // Clear analysis on error
            }
            catch (Exception ex) // Catch unexpected errors
            {
                IsValid = false;
                ErrorMessage = $"An unexpected error occurred: {ex.Message}";
                // Failures outside the parser's own errors mark the whole text, e.g. text of
                // length 7 gives position 0 and length 7.
                ErrorPosition = 0;
                ErrorLength = _expressionText.Length;
                AnalysisResult = null;
            }
        }

        private void ResetErrorState()
        {
            ErrorMessage = null;
            ErrorPosition = 0;
            ErrorLength = 0;
            AnalysisResult = null;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // Helper for setting property and notifying change only if value changed
        private bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses the type's default equality, so strings compare by value and equal delegates
            // count as unchanged.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
