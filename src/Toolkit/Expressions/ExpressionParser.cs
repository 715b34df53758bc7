/*
 * Turns formula text into typed LINQ expression trees, and into lighter query plans that describe
 * those trees. ParseToTokens lexes the text, bracketed names and quoted strings are merged, and
 * ParseInternal reorders the tokens into postfix (RPN) with a shunting-yard pass. BuildQueryPlan
 * walks that postfix with typed placeholder operands to check types and to collect the result
 * type, scale, weighting, variables and aggregate calls. A QueryPlan later replays its postfix
 * through BuildScalarTree to produce the real tree. Both walks use the per-instance operator table
 * and a function lookup built from the static methods of FunctionTypes.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Numerics;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using static System.Linq.Expressions.Expression;

#nullable enable

namespace Toolkit.Expressions;

public class ExpressionParser
{
    /// <summary>
    /// Numeric types ordered from narrowest to widest; a type's index drives widening. Indices 0 to
    /// 3 (byte to long) count as integral. In overload scoring the index gap is the promotion cost,
    /// so byte to double costs 5. Types outside the list, nullable ones included, give -1 from
    /// IndexOf.
    /// </summary>
    private static readonly List<Type> TypePromotionOrder = [ typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal) ];

    /// <summary>
    /// Default text helpers callable from expressions; together with Math they form the default
    /// function set, looked up by name in any letter case.
    /// </summary>
    private static class StringFunctions
    {
        public static string ToUpper(string s) => s.ToUpper();
        public static string ToLower(string s) => s.ToLower();
        public static string Trim(string s) => s.Trim();

        public static bool Contains(string s, string value) => s.Contains(value);

        /// <summary>
        /// Arguments arrive in expression order, so Substring("hello", 1, 3) yields "ell". The
        /// literals 1 and 3 are parsed as byte, so each one scores as a numeric promotion to int
        /// and is wrapped in a Convert.
        /// </summary>
        public static string Substring(string s, int startIndex, int length) => s.Substring(startIndex, length);
            
        /// <summary>
        /// The only params method here. CalculateMatchScore charges it a base cost plus one per
        /// trailing argument, and BuildScalarTreeImpl packs those arguments into a new string
        /// array.
        /// </summary>
        public static string Concat(params string[] values) => string.Concat(values);
    }

    /// <summary>
    /// Types whose public static methods become callable functions. Any add, remove or replace on
    /// this collection clears _functionCache, so the next lookup rebuilds it.
    /// </summary>
    public ObservableCollection<Type> FunctionTypes
    {
        get;
    }

    /// <summary>
    /// Case-insensitive lookup from name to overloads, built lazily by GetFunctionCache; null means
    /// it must be rebuilt before use.
    /// </summary>
    private ILookup<string, MethodInfo>? _functionCache;

    #region Public API for Analyzing/Executing Expressions

    /// <summary>
    /// Math supplies sin, cos, sqrt, pow, max, min, abs and all its other public static methods;
    /// StringFunctions adds the text helpers.
    /// </summary>
    public ExpressionParser(): this(
        [ typeof(Math), typeof(StringFunctions) ])
    {
    }

    /// <summary>
    /// Copies the given types into a new collection, so later changes to the caller's sequence are
    /// not seen. It then hooks cache invalidation and fills this instance's operator table.
    /// </summary>
    public ExpressionParser(IEnumerable<Type> functionTypes)
    {
        FunctionTypes = [.. functionTypes];

        // Invalidate the cache whenever the collection of types changes
        FunctionTypes.CollectionChanged += (_, _) => _functionCache = null;

        // Each entry pairs a precedence and an associativity, used by ParseInternal, with a
        // transform that builds the typed node from the operator token and its operands. Higher
        // precedence binds tighter: unary 6, ^ 5, multiplicative 4, additive 3, comparison and
        // equality together at 2, and & and | together at 1, so a | b & c groups as (a | b) & c.
        // Unary minus first widens byte and short operands to int, so in -5 the byte literal 5
        // yields an int result.
        _operators = new()
        {
            // Unary Operators
            [UnaryMinusKey] = (UnaryOperatorPrecedence, Associativity.Right, WrapUnary(op => op.Type == typeof(byte) || op.Type == typeof(short) 
                ? Negate(Convert(op, typeof(int))) 
                : Negate(op))),
            ["!"] = (UnaryOperatorPrecedence, Associativity.Right, WrapUnary(op =>
                {
                    // Accepts only bool or bool?. The exception gets a synthetic token at position
                    // 0 with length 0, because this factory receives no token.
                    if (GetUnderlyingType(op.Type) != typeof(bool))
                        throw new LogicalOperationOnNonBooleanException(new("!", TokenType.Operator, 0, 0), op.Type);

                    // The operand is lifted to bool? before negation, so ! yields bool? in every
                    // case; !true is typed bool? rather than bool.
                    return Not(op.Type != typeof(bool?) ? Convert(op, typeof(bool?)) : op);
                })),

            // Power (arithmetic)
            ["^"] = (5, Associativity.Right, WrapBinary(HandlePower)),

            // Multiplicative
            ["*"] = (4, Associativity.Left, WrapBinary((token, left, right) => PromoteNumeric(token, Multiply, left, right))),
            ["/"] = (4, Associativity.Left, WrapBinary(HandleDivide)), // Real division, even of two integers
            ["\\"] = (4, Associativity.Left, WrapBinary((token, left, right) => RequireIntegral(token, Divide, left, right))), // Integer division
            ["%"] = (4, Associativity.Left, WrapBinary((token, left, right) => PromoteNumeric(token, Modulo, left, right))),   // Modulo

            // Additive
            ["+"] = (3, Associativity.Left, WrapBinary(HandlePlus)), // + is for both addition and string concatenation, hence the custom function.
            ["-"] = (3, Associativity.Left, WrapBinary((token, left, right) => PromoteNumeric(token, Subtract, left, right))),

            // Relational / Comparison
            [">"]  = (2, Associativity.Left, WrapBinary((token, left, right) => Compare(token, GreaterThan, left, right))),
            ["<"]  = (2, Associativity.Left, WrapBinary((token, left, right) => Compare(token, LessThan, left, right))),
            [">="] = (2, Associativity.Left, WrapBinary((token, left, right) => Compare(token, GreaterThanOrEqual, left, right))),
            ["<="] = (2, Associativity.Left, WrapBinary((token, left, right) => Compare(token, LessThanOrEqual, left, right))),

            // Equality
            ["=="] = (2, Associativity.Left, WrapBinary((token, left, right) => Compare(token, Equal, left, right))),
            ["!="] = (2, Associativity.Left, WrapBinary((token, left, right) => Compare(token, NotEqual, left, right))),
            ["<>"] = (2, Associativity.Left, WrapBinary((token, left, right) => Compare(token, NotEqual, left, right))),

            // Logical
            ["&"] = (1, Associativity.Left, WrapBinary((token, left, right) => RequireBoolean(token, AndAlso, left, right))),
            ["|"] = (1, Associativity.Left, WrapBinary((token, left, right) => RequireBoolean(token, OrElse, left, right))),
        };
    }
    
    /// <summary>
    /// Builds an independent parser over a copy of the current function types, with its own
    /// operator table and an empty cache. Later edits to this instance's FunctionTypes do not reach
    /// the clone.
    /// </summary>
    public ExpressionParser Clone() => new([.. FunctionTypes]);
        
    /// <summary>
    /// Lexes left to right and tries, in order: skip whitespace, a double-quoted string, a
    /// two-character operator, a single-character symbol, the keyword/number/identifier pattern,
    /// and last a run of unrecognised characters. Unrecognised input becomes Unknown tokens rather
    /// than an error, so each caller decides whether to fail. Only a character that matches no rule
    /// and cannot start an unknown run throws.
    /// </summary>
    public List<Token> ParseToTokens(string expression)
    {
        List<Token> rawTokens = [];
        int position = 0;
        // \G anchors each match at the current position. Keyword is tried before Identifier, and
        // the \b boundaries keep a name such as trueValue out of Keyword. Numbers carry no sign,
        // because a leading - is a separate operator. They may have a fraction, an exponent and
        // one suffix letter, and IgnoreCase makes the exponent e case-insensitive.
        Regex tokenRegex = new(
            @"\G(
            (?<Keyword>     \b(null|true|false)\b ) |
            (?<Number>      \d+(?:\.\d+)?(?:e[+-]?\d+)? [fLmdFMDl]? ) |
            (?<Identifier>  \w+ )
        )", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);

        while (position < expression.Length)
        {
            if (Char.IsWhiteSpace(expression[position]))
            {
                position++;

                continue;
            }

            char c = expression[position];

            // A string is emitted as up to three tokens, OpenQuote, StringContent and CloseQuote,
            // which ConsolidateStringLiterals later merges into one.
            if (c == '"')
            {
                rawTokens.Add(new("\"", TokenType.OpenQuote, position, 1));
                position++;
                    
                int stringContentStart = position;
                StringBuilder contentBuilder = new();

                while (position < expression.Length)
                {
                    // A backslash escapes the next character, which is kept literally: \" gives a
                    // quote and \n gives the letter n. A backslash that is the last character of
                    // the input is kept as is.
                    if (expression[position] == '\\')
                    {
                        if (position + 1 < expression.Length)
                        {
                            contentBuilder.Append(expression[position + 1]);
                            position += 2;
                        }
                        else
                        {
                            contentBuilder.Append('\\');
                            position++;
                        }
                    }
                    else if (expression[position] == '"')
                    {
                        break;
                    }
                    else
                    {
                        contentBuilder.Append(expression[position++]);
                    }
                }

                // An empty string "" yields no content token; ConsolidateStringLiterals handles
                // the bare quote pair directly. The content token's position and length cover the
                // raw source, escape backslashes included, while its value holds the unescaped
                // text.
                if (contentBuilder.Length > 0)
                {
                    rawTokens.Add(new(contentBuilder.ToString(), TokenType.StringContent, stringContentStart, position - stringContentStart));
                }

                // If the input ends before a closing quote, no CloseQuote is added, and
                // ConsolidateStringLiterals reports the open literal later.
                if (position < expression.Length && expression[position] == '"')
                {
                    rawTokens.Add(new Token("\"", TokenType.CloseQuote, position, 1));
                    position++;
                }

                continue;
            }

            // Two-character operators are checked before single characters, so >= is not split
            // into > and =. A lone = matches no rule and ends up in an Unknown token.
            if (position + 1 < expression.Length)
            {
                string twoChar = expression.Substring(position, 2);

                if (new[] { ">=", "<=", "==", "!=", "<>" }.Contains(twoChar))
                {
                    rawTokens.Add(new(twoChar, TokenType.Operator, position, 2));
                    position += 2;

                    continue;
                }
            }

            switch (expression[position])
            {
                case '(': rawTokens.Add(new("(", TokenType.OpenParen, position++, 1)); break;
                case ')': rawTokens.Add(new(")", TokenType.CloseParen, position++, 1)); break;
                case '[': rawTokens.Add(new("[", TokenType.OpenBracket, position++, 1)); break;
                case ']': rawTokens.Add(new("]", TokenType.CloseBracket, position++, 1)); break;
                case ',': rawTokens.Add(new(",", TokenType.Comma, position++, 1)); break;

                // Single-character operators are emitted as typed; ParseInternal later decides
                // from the preceding token whether a - means negation.
                case '+':
                case '-':
                case '*':
                case '/':
                case '\\':
                case '^':
                case '&':
                case '|':
                case '!':
                case '%':
                case '<':
                case '>':
                    rawTokens.Add(new(expression[position].ToString(), TokenType.Operator, position, 1));

                    position++;

                    break;

                default:
                {
                    // Because of \G, Match(expression, position) succeeds only at exactly this
                    // index.
                    Match match = tokenRegex.Match(expression, position);
                        
                    if (match.Success)
                    {
                        string text = match.Value;

                        if (match.Groups["Keyword"].Success)
                        {
                            // Boolean.Parse accepts any letter case, which matches the
                            // case-insensitive keyword pattern; null keeps a null ParsedValue.
                            rawTokens.Add(new(text, TokenType.Keyword, position, text.Length, text.Equals("null", StringComparison.OrdinalIgnoreCase) ? null : (object)Boolean.Parse(text)));
                        }
                        else if (match.Groups["Number"].Success)
                        {
                            // A number that fits no target type, such as a suffixed value too
                            // large for its type, becomes an Unknown token instead of throwing.
                            ConstantExpression? number = ParseNumberToken(text);

                            rawTokens.Add(number is not null
                                ? new Token(text, TokenType.Number, position, text.Length, number.Value)
                                : new Token(text, TokenType.Unknown, position, text.Length));
                        }
                        else if (match.Groups["Identifier"].Success)
                        {
                            rawTokens.Add(new(text, TokenType.Identifier, position, text.Length));
                        }

                        position += match.Length;
                    }
                    else
                    {
                        // Collects a run of characters that no other rule accepts. The run stops
                        // at whitespace, a quote, a symbol the lexer knows, or a letter, digit or
                        // underscore. For example the $ in a $ b becomes one Unknown token.
                        int unknownStartPos = position;
                        StringBuilder unknownBuilder = new();
                        int nextPos = position;
                        char[] validChars = ['[', ']', '(', ')', '+', '-', '*', '/', '^', '&', '|', '!', ',', ',','%', '\\', '>', '<'];

                        while (nextPos < expression.Length)
                        {
                            if (Char.IsWhiteSpace(expression[nextPos]) || expression[nextPos] == '"' || validChars.Contains(expression[nextPos]) || Char.IsLetterOrDigit(expression[nextPos]) || expression[nextPos] == '_')
                            {
                                break;
                            }

                            unknownBuilder.Append(expression[nextPos]);

                            nextPos++;
                        }

                        if (unknownBuilder.Length > 0)
                        {
                            rawTokens.Add(new(unknownBuilder.ToString(), TokenType.Unknown, unknownStartPos, unknownBuilder.Length));

                            position = nextPos;
                        }
                        else
                        {
                            // Reached only when the character here neither matched the pattern nor
                            // could start an unknown run, so the lexer cannot advance.
                            throw new InvalidOperationException($"Lexer failed at position {position}. Character: '{expression[position]}'.");
                        }
                    }
                }

                    break;
            }
        }

        return rawTokens;
    }
        
    /// <summary>
    /// Strict parse. The first Unknown token throws, and syntax errors from ParseInternal
    /// propagate. The result carries no errors and has not been checked against any variables.
    /// </summary>
    public ParseResult Parse(string expression)
    {
        List<Token> tokens = ParseToTokens(expression);
        // Token is a struct, so when no Unknown token exists FirstOrDefault returns
        // default(Token), whose Value is null; the null test below relies on that.
        Token firstUnknownToken = tokens.FirstOrDefault(t => t.Type == TokenType.Unknown);

        if (firstUnknownToken.Value is not null)
        {
            throw new UnknownTokenException(firstUnknownToken);
        }

        List<Token> rpnTokens = ParseInternal(expression, tokens);

        return new(expression, tokens, rpnTokens, []);
    }

    /// <summary>
    /// Collects errors instead of throwing. Unknown tokens are recorded and dropped. A syntax error
    /// stops before analysis and returns an empty RPN list. An ExpressionException from Analyze is
    /// recorded and the RPN is kept. The QueryPlan itself is discarded, so the result only reports
    /// validity, and RawTokens still includes the Unknown tokens. Exceptions that are not
    /// ExpressionException still escape.
    /// </summary>
    public ParseResult TryParse(string expression, Func<string, ConstantInfo> getVariableMetadata)
    {
        List<ExpressionException> errors = [];
        List<Token> allTokens = ParseToTokens(expression);

        errors.AddRange(allTokens.Where(t => t.Type == TokenType.Unknown).Select(t => new UnknownTokenException(t)));

        // Removing unknown tokens makes their neighbours adjacent: a $ b becomes a b, which
        // ParseInternal reports as a missing operator on top of the unknown-token error.
        List<Token> validTokens = allTokens.Where(t => t.Type != TokenType.Unknown).ToList();
        List<Token> rpnTokens;

        try
        {
            rpnTokens = ParseInternal(expression, validTokens);
        }
        catch (SyntaxErrorException ex)
        {
            errors.Add(ex);

            return new(expression, allTokens, [], errors);
        }

        // Built with an empty error list, so the Analyze overload that takes a ParseResult accepts
        // it.
        ParseResult? partialResult = new(expression, allTokens, rpnTokens, []);

        try
        {
            Analyze(partialResult, getVariableMetadata);
        }
        catch (ExpressionException ex)
        {
            errors.Add(ex);

            return new(expression, allTokens, rpnTokens, errors);
        }

        return new(expression, allTokens, rpnTokens, errors);
    }
        
    /// <summary>
    /// Describes one call to a method marked with AggregateFunctionAttribute. Id is the call's
    /// order of appearance in the postfix walk, counted from 0 in each analysis.
    /// BuildScalarTreeImpl counts calls in the same order, so the caller keys its aggregate
    /// placeholder parameters by these ids. ArgumentPlans keep the analysed argument
    /// sub-expressions; the scalar tree never evaluates them.
    /// </summary>
    public class AggregateCall
    {
        public int Id
        {
            get;
        }

        public MethodInfo AggregateFunction
        {
            get;
        }

        public IReadOnlyList<QueryPlan> ArgumentPlans
        {
            get;
        }

        internal AggregateCall(int id, MethodInfo function, IReadOnlyList<QueryPlan> argumentPlans)
        {
            Id = id;
            AggregateFunction = function;
            ArgumentPlans = argumentPlans;
        }
    }
    
    private static bool IsNullable(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);

    /// <summary>
    /// Returns T for Nullable&lt;T&gt; and returns the type unchanged otherwise, so reference types
    /// and plain value types pass through.
    /// </summary>
    private static Type? GetUnderlyingType(Type? type)
    {
        if (!IsNullable(type)) return type;

        return Nullable.GetUnderlyingType(type);
    }

    /// <summary>
    /// Wraps a non-nullable value type in Nullable&lt;T&gt;, so int gives int?; reference types and
    /// types that are already nullable are returned unchanged, so string stays string.
    /// </summary>
    private static Type? ToNullable(Type? type) => type.IsValueType && !IsNullable(type) ? typeof(Nullable<>).MakeGenericType(type) : type;

    /// <summary>
    /// The null keyword is an object-typed constant. When it meets a value-type operand, the object
    /// side is replaced by a null constant of that operand's nullable type. So x + null with an int
    /// x becomes int + int?, and the operator is lifted. Any object-typed operand is replaced this
    /// way, not only the literal; two object operands, or object beside a reference type, are left
    /// alone.
    /// </summary>
    private static void UnifyOperandTypesForNull(ref Expression left, ref Expression right)
    {
        if (left.Type == typeof(object) && right.Type.IsValueType)
            left = Constant(null, ToNullable(right.Type));
        else if (right.Type == typeof(object) && left.Type.IsValueType) right = Constant(null, ToNullable(left.Type));
    }

    /// <summary>
    /// Brings both operands to a common numeric type and then applies the operator. byte and short
    /// are first widened to int, and the wider of the two types by TypePromotionOrder wins, made
    /// nullable if either side was nullable. Example: short * int? gives int? (short to int, int
    /// against int, nullable), and byte + double gives double. An operand already of the result
    /// type gets no Convert. Non-numeric operands throw InvalidOperandTypeException.
    /// </summary>
    private static Expression PromoteNumeric(
        Token token,
        Func<Expression, Expression, Expression> baseOperator,
        Expression left,
        Expression right)
    {
        UnifyOperandTypesForNull(ref left, ref right);

        bool isResultNullable = IsNullable(left.Type) || IsNullable(right.Type);
        Type? leftBase = GetUnderlyingType(left.Type);
        Type? rightBase = GetUnderlyingType(right.Type);

        // Arithmetic Operators promote byte and short to int
        if (leftBase == typeof(byte) || leftBase == typeof(short)) leftBase = typeof(int);
        if (rightBase == typeof(byte) || rightBase == typeof(short)) rightBase = typeof(int);

        int leftIndex = TypePromotionOrder.IndexOf(leftBase);
        int rightIndex = TypePromotionOrder.IndexOf(rightBase);

        if (leftIndex > -1 && rightIndex > -1)
        {
            Type higherPriorityType = TypePromotionOrder[Math.Max(leftIndex, rightIndex)];

            Type? resultType = isResultNullable ? ToNullable(higherPriorityType) : higherPriorityType;

            Expression leftConverted = left.Type == resultType ? left : Convert(left, resultType);
            Expression rightConverted = right.Type == resultType ? right : Convert(right, resultType);

            return baseOperator(leftConverted, rightConverted);
        }

        throw new InvalidOperandTypeException(
            $"The binary operator '{token.Value}' is not defined for the types '{left.Type.Name}' and '{right.Type.Name}'.", token, left.Type, right.Type);
    }

    /// <summary>
    /// Guards \ so that both sides are byte, short, int or long before PromoteNumeric divides.
    /// Integer Divide truncates, so 7 \ 2 gives 3: both byte literals are promoted to int first. A
    /// type absent from the list gets index -1 and passes this check, and PromoteNumeric then
    /// rejects it.
    /// </summary>
    private static Expression RequireIntegral(
        Token token,
        Func<Expression, Expression, Expression> baseOperator,
        Expression left,
        Expression right)
    {
        UnifyOperandTypesForNull(ref left, ref right);

        bool isLeftIntegral = TypePromotionOrder.IndexOf(GetUnderlyingType(left.Type)) <= TypePromotionOrder.IndexOf(typeof(long));
        bool isRightIntegral = TypePromotionOrder.IndexOf(GetUnderlyingType(right.Type)) <= TypePromotionOrder.IndexOf(typeof(long));

        if (!isLeftIntegral || !isRightIntegral)
            throw new InvalidOperandTypeException(
                $"Operator '{token.Value}' can only be applied to operands of integral types.", token, left.Type, right.Type);


        return PromoteNumeric(token, baseOperator, left, right);
    }

    /// <summary>
    /// Serves &amp; and |, which build AndAlso and OrElse, so the right side is evaluated only when
    /// needed. Both operands must be bool or bool?; the error names the left type if it is wrong,
    /// else the right one. A mix of bool and bool? converts both sides to bool?, so the node gets
    /// matching operand types.
    /// </summary>
    private static Expression RequireBoolean(
        Token token,
        Func<Expression, Expression, Expression> baseOperator,
        Expression left,
        Expression right)
    {
        UnifyOperandTypesForNull(ref left, ref right);

        if (GetUnderlyingType(left.Type)! != typeof(bool) || GetUnderlyingType(right.Type)! != typeof(bool))
        {
            throw new LogicalOperationOnNonBooleanException(token,
                GetUnderlyingType(left.Type) != typeof(bool) ? left.Type : right.Type);
        }

        Type resultType = IsNullable(left.Type) || IsNullable(right.Type) ? typeof(bool?) : typeof(bool);
        Expression convertedLeft = left.Type != resultType ? Convert(left, resultType) : left;
        Expression convertedRight = right.Type != resultType ? Convert(right, resultType) : right;

        return baseOperator(convertedLeft, convertedRight);
    }

    /// <summary>
    /// Numeric pairs are promoted as in arithmetic, so 1 &lt; 2.5 compares as double. If either
    /// side is string or object, == and != compare directly. The ordering operators call
    /// String.CompareTo and test its sign against 0, giving false when either side is null; the
    /// Condition keeps CompareTo from being called on a null. Any other type pair throws.
    /// </summary>
    private static Expression Compare(
        Token token,
        Func<Expression, Expression, Expression> baseOperator,
        Expression left,
        Expression right)
    {
        UnifyOperandTypesForNull(ref left, ref right);

        bool isLeftNumeric = TypePromotionOrder.Contains(GetUnderlyingType(left.Type));
        bool isRightNumeric = TypePromotionOrder.Contains(GetUnderlyingType(right.Type));

        if (isLeftNumeric && isRightNumeric)
        {
            return PromoteNumeric(token, baseOperator, left, right);
        }
        
        if (left.Type == typeof(string) || right.Type == typeof(string) ||
            left.Type == typeof(object) || right.Type == typeof(object))
        {
            // Compares delegate instances. Delegates made from the same static method group are
            // equal, which identifies the Equal and NotEqual callers.
            if (baseOperator == (Func<Expression, Expression, Expression>)Equal || baseOperator == (Func<Expression, Expression, Expression>)NotEqual)
            {
                return baseOperator(left, right);
            }

            BinaryExpression isNull = OrElse(Equal(left, Constant(null)), Equal(right, Constant(null)));
            
            // String.CompareTo(string) uses culture-sensitive ordering rules, not ordinal
            // code-point order.
            MethodInfo compareToMethod = typeof(string).GetMethod("CompareTo", [ typeof(string) ])!;
            MethodCallExpression compareCall = Call(left, compareToMethod, right);

            Expression comparison = baseOperator(compareCall, Constant(0));

            return Condition(isNull, Constant(false), comparison);
        }
        
        throw new InvalidOperandTypeException(
            $"Cannot apply comparison operator '{token.Value}' between types '{left.Type.Name}' and '{right.Type.Name}'.", token, left.Type, right.Type);
    }
    
    /// <summary>
    /// If either side is a string, both sides are boxed to object and passed to
    /// String.Concat(object, object), which turns null into empty text, so "n=" + 5 gives "n=5".
    /// Because + is left-associative, 1 + 2 + "x" adds first and gives "3x". Any other pair goes to
    /// numeric addition.
    /// </summary>
    private static Expression HandlePlus(Token token, Expression left, Expression right)
    {
        UnifyOperandTypesForNull(ref left, ref right);

        if (left.Type == typeof(string) || right.Type == typeof(string))
        {
            var concatMethod = typeof(string).GetMethod("Concat", [ typeof(object), typeof(object) ])!;
            var leftAsObject = Convert(left, typeof(object));
            var rightAsObject = Convert(right, typeof(object));

            return Call(concatMethod, leftAsObject, rightAsObject);
        }

        return PromoteNumeric(token, Add, left, right);
    }

    private static Expression HandleDivide(Token token, Expression left, Expression right)
    {
        UnifyOperandTypesForNull(ref left, ref right);

        // "/" divides as real numbers, so 7 / 2 gives 3.5: two integral operands (byte, short,
        // int, long) are divided as double, or double? if either is nullable. "\" is the integer
        // division.
        static bool IsIntegral(Type t) => TypePromotionOrder.IndexOf(GetUnderlyingType(t)) is >= 0 and <= 3;
        // Only the left side is converted here; PromoteNumeric then sees double against int and
        // converts the right side as well. Mixed operands such as int / float skip this step and
        // divide in the wider type, here float.
        if (IsIntegral(left.Type) && IsIntegral(right.Type))
            left = Convert(left, IsNullable(left.Type) || IsNullable(right.Type) ? typeof(double?) : typeof(double));

        return PromoteNumeric(token, Divide, left, right);
    }

    /// <summary>
    /// Expression.Power works on double, so both sides are converted to double, or to double? if
    /// either is nullable, and the result has that type; 2 ^ 10 is 1024 as a double. Non-numeric
    /// operands throw.
    /// </summary>
    private static Expression HandlePower(Token token, Expression left, Expression right)
    {
        UnifyOperandTypesForNull(ref left, ref right);

        Type resultType = IsNullable(left.Type) || IsNullable(right.Type) ? typeof(double?) : typeof(double);
        
        if (!TypePromotionOrder.Contains(GetUnderlyingType(left.Type)) || !TypePromotionOrder.Contains(GetUnderlyingType(right.Type)))
        {
            throw new InvalidOperandTypeException(
                $"Cannot apply power operator '{token.Value}' to non-numeric types '{left.Type.Name}' and '{right.Type.Name}'.", token, left.Type, right.Type);
        }

        Expression convertedLeft = left.Type != resultType ? Convert(left, resultType) : left;
        Expression convertedRight = right.Type != resultType ? Convert(right, resultType) : right;

        return Power(convertedLeft, convertedRight);
    }
        
    /// <summary>
    /// Turns [ ... ] into one Identifier whose value is the bracket pair plus the raw source text
    /// between the brackets. Names may therefore contain spaces or operators: "[a b]" at position 0
    /// becomes one token of length 5 instead of a and b. The inner tokens are skipped. The first ]
    /// closes the name, so brackets do not nest. A [ with no ], or a ] with no [, throws
    /// MismatchedParenthesesException. Quoted text is already in string tokens, so brackets inside
    /// strings are untouched.
    /// </summary>
    private List<Token> ConsolidateBracketedIdentifiers(string originalExpression, List<Token> rawTokens)
    {
        List<Token> consolidatedTokens = [];

        for (int i = 0; i < rawTokens.Count; i++)
        {
            if (rawTokens[i].Type == TokenType.OpenBracket)
            {
                Token openBracket = rawTokens[i];
                int closeBracketIndex = i + 1;

                while (closeBracketIndex < rawTokens.Count && rawTokens[closeBracketIndex].Type != TokenType.CloseBracket)
                {
                    closeBracketIndex++;
                }

                if (closeBracketIndex >= rawTokens.Count || rawTokens[closeBracketIndex].Type != TokenType.CloseBracket)
                {
                    throw new MismatchedParenthesesException(openBracket);
                }

                Token closeBracket = rawTokens[closeBracketIndex];

                int contentStart = openBracket.Position + 1;
                int contentEnd = closeBracket.Position;
                int contentLength = contentEnd - contentStart;
                string content = originalExpression.Substring(contentStart, contentLength);
                string combinedValue = $"[{content}]";
                int consolidatedLength = closeBracket.Position + closeBracket.Length - openBracket.Position;

                consolidatedTokens.Add(new(combinedValue, TokenType.Identifier, openBracket.Position, consolidatedLength));

                i = closeBracketIndex;
            }
            else if (rawTokens[i].Type == TokenType.CloseBracket)
            {
                throw new MismatchedParenthesesException(rawTokens[i]);
            }
            else
            {
                consolidatedTokens.Add(rawTokens[i]);
            }
        }

        return consolidatedTokens;
    }
        
    /// <summary>
    /// Merges the lexer's quote tokens into StringLiteral tokens. A quote followed directly by a
    /// closing quote becomes an empty literal. A quote, content and closing quote become one
    /// literal whose ParsedValue is the unescaped text and whose span runs from the opening quote
    /// to the closing one. Any other shape, such as a string still open at the end of the input,
    /// throws UnclosedStringLiteralException.
    /// </summary>
    private List<Token> ConsolidateStringLiterals(List<Token> rawTokens)
    {
        List<Token> consolidatedTokens = [];

        for (int i = 0; i < rawTokens.Count; i++)
        {
            if (rawTokens[i].Type == TokenType.OpenQuote)
            {
                Token openQuote = rawTokens[i];

                if (i + 1 < rawTokens.Count)
                {
                    if (rawTokens[i + 1].Type == TokenType.CloseQuote)
                    {
                        consolidatedTokens.Add(new("\"\"", TokenType.StringLiteral, openQuote.Position, 2, String.Empty));
                        i++;

                        continue;
                    }
                }

                if (i + 2 < rawTokens.Count)
                {
                    if (rawTokens[i + 1].Type == TokenType.StringContent)
                    {
                        if (rawTokens[i + 2].Type == TokenType.CloseQuote)
                        {
                            Token content = rawTokens[i + 1];
                            Token closeQuote = rawTokens[i + 2];

                            // Value is rebuilt from the unescaped content, so it can differ from
                            // the source text when escapes were used; expressions use ParsedValue.
                            string combinedValue = $"\"{content.Value}\"";
                            int literalLength = closeQuote.Position + closeQuote.Length - openQuote.Position;

                            consolidatedTokens.Add(new(combinedValue, TokenType.StringLiteral, openQuote.Position, literalLength, content.Value));
                            i += 2;
                            
                            continue;
                        }
                    }
                }

                throw new UnclosedStringLiteralException(openQuote);
            }
            else
            {
                consolidatedTokens.Add(rawTokens[i]);
            }
        }

        return consolidatedTokens;
    }

    /// <summary>
    /// Strips one enclosing bracket pair, so "[Net Sales]" becomes "Net Sales", while "Sales" and
    /// "[Sales" stay unchanged. Scalar contexts and metadata callbacks are looked up with this bare
    /// form.
    /// </summary>
    private static string SanitizeConstantName(string tokenValue) => !tokenValue.StartsWith("[") || !tokenValue.EndsWith("]") ? tokenValue : tokenValue.Substring(1, tokenValue.Length - 2);
        
    /// <summary>
    /// Maps literal text to the narrowest constant type. A trailing letter is a type suffix, read
    /// with the invariant culture: M decimal, D double, F float, L long. Unsuffixed integers become
    /// byte up to 255, short up to 32767, then int, then long; anything else is tried as double. So
    /// 300 gives short, 70000 int, 3000000000 long, and 1.5 and 1e3 double. Returns null when
    /// nothing fits.
    /// </summary>
    private static ConstantExpression? ParseNumberToken(string token)
    {
        if (Char.IsLetter(token.LastOrDefault()))
        {
            char suffix = Char.ToUpper(token.Last());
            string numberPart = token[..^1];

            if (suffix == 'M' && Decimal.TryParse(numberPart, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal m))
            {
                return Constant(m);
            }

            if (suffix == 'D' && Double.TryParse(numberPart, NumberStyles.Any, CultureInfo.InvariantCulture, out double d))
            {
                return Constant(d);
            }

            if (suffix == 'F' && Single.TryParse(numberPart, NumberStyles.Any, CultureInfo.InvariantCulture, out float f))
            {
                return Constant(f);
            }

            if (suffix == 'L' && Int64.TryParse(numberPart, NumberStyles.Any, CultureInfo.InvariantCulture, out long l))
            {
                return Constant(l);
            }
        }

        if (Int32.TryParse(token, out int i))
        {
            if (i >= 0 && i <= byte.MaxValue) return Constant((byte)i);
            if (i >= short.MinValue && i <= short.MaxValue) return Constant((short)i);

            return Constant(i);
        }

        if (Int64.TryParse(token, out long lv)) return Constant(lv);
        if (Double.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out double dv)) return Constant(dv);

        return null;
    }
        
    /// <summary>
    /// Merges bracketed names and strings, then runs a shunting-yard pass that produces postfix.
    /// Operands go straight to the output. Operators wait on tokenStack until one that binds less
    /// tightly arrives. An identifier right before ( is parked there as a pending function, and
    /// argumentCountStack counts the arguments of each open call. Example: Max(1, 2 + 3) gives 1 2
    /// 3 + Max, with an argument count of 2.
    /// </summary>
    private List<Token> ParseInternal(string expression, List<Token> rawTokens)
    {
        var tokens = ConsolidateBracketedIdentifiers(expression, rawTokens);
        var consolidatedTokens = ConsolidateStringLiterals(tokens);
        List<Token> rpnTokens = [];
        Stack<Token> tokenStack = [];
        Stack<int> argumentCountStack = [];
        Token? previousToken = null;
        
        for (int i = 0; i < consolidatedTokens.Count; i++)
        {
            Token token = consolidatedTokens[i];

            if (previousToken is not null)
            {
                bool isPreviousOperand = (previousToken.Value.Type is TokenType.Number or TokenType.StringLiteral or TokenType.Keyword or TokenType.Identifier or TokenType.CloseParen);
                bool isCurrentOperand = (token.Type is TokenType.Number or TokenType.StringLiteral or TokenType.Keyword or TokenType.Identifier or TokenType.OpenParen);

                // Two operands in a row mean a missing operator, as in 2 3, (a)(b) or 2(3). The
                // only allowed pair is an identifier followed by (, which is a function call.
                if (isPreviousOperand && isCurrentOperand && (previousToken.Value.Type != TokenType.Identifier || token.Type != TokenType.OpenParen))
                    throw new MissingOperatorException($"Unexpected token '{token.Value}' after '{previousToken.Value.Value}'. An operator is likely missing.", token);
            }

            switch (token.Type)
            {
            case TokenType.Number:
            case TokenType.Keyword:
            case TokenType.StringLiteral:
                rpnTokens.Add(token);

                break;

            case TokenType.Identifier:
                // An identifier is treated as a function name only when ( follows immediately;
                // otherwise it is a variable operand. Whether the name really is a function is
                // checked only at the closing parenthesis.
                if (i + 1 < consolidatedTokens.Count)
                {
                    Token nextToken = consolidatedTokens[i + 1];

                    if (nextToken.Type == TokenType.OpenParen)
                    {
                        tokenStack.Push(token);
                    }
                    else
                    {
                        rpnTokens.Add(token);
                    }
                }
                else
                {
                    rpnTokens.Add(token);
                }

                break;

            case TokenType.Operator:
            {
                // A - is negation at the start, after another operator, after ( or after a comma.
                // It then gets the key u- and type UnaryOperator, so the unary table entry
                // applies. previousToken keeps the original token, so in - -x the second - also
                // follows an operator and is unary.
                Token op1 = (token.Value == "-" && (previousToken is null || previousToken.Value.Type == TokenType.Operator || previousToken.Value.Type == TokenType.OpenParen ||
                                                       previousToken.Value.Type == TokenType.Comma))
                    ? new(UnaryMinusKey, TokenType.UnaryOperator, token.Position, token.Length)
                    : token;

                var details1 = _operators[op1.Value];
                    
                // Pops the waiting operators that must apply first. A left-associative incoming
                // operator pops those of equal or higher precedence; a right-associative one pops
                // only strictly higher ones. So 2^3^2 stays 2^(3^2), while -2^2 pops the unary
                // minus before ^ and means (-2)^2, which is 4.
                while (tokenStack.Count > 0 && tokenStack.Peek().Type is TokenType.Operator or TokenType.UnaryOperator)
                {
                    Token op2 = tokenStack.Peek();
                    var details2 = _operators[op2.Value];
                        
                    if ((details1.Associativity == Associativity.Left && details1.Precedence <= details2.Precedence) ||
                        (details1.Associativity == Associativity.Right && details1.Precedence < details2.Precedence))
                    {
                        rpnTokens.Add(tokenStack.Pop());
                    }
                    else
                    {
                        break;
                    }
                }
                    
                tokenStack.Push(op1);
            }

                break;

            // A comma adds one to the innermost open call's count and flushes operators back to
            // the nearest (. With no ( left on the stack, the comma stands outside all
            // parentheses.
            case TokenType.Comma:
                if (argumentCountStack.Any())
                {
                    argumentCountStack.Push(argumentCountStack.Pop() + 1);
                }

                while (tokenStack.Count > 0 && tokenStack.Peek().Type != TokenType.OpenParen)
                {
                    rpnTokens.Add(tokenStack.Pop());
                }

                if (tokenStack.Count == 0) throw new MisplacedCommaException(token);

                break;

            case TokenType.OpenParen:
                // A call starts with a count of 1. Commas add to it, and the closing parenthesis
                // resets an empty () call to 0.
                if (previousToken?.Type == TokenType.Identifier) argumentCountStack.Push(1);
                tokenStack.Push(token);

                break;

            case TokenType.CloseParen:
            {
                // We've got an empty (), so remove the one we just pushed and throw.
                if (previousToken?.Type == TokenType.OpenParen)
                {
                    // The ( is popped only to look below it and is then pushed back. Empty
                    // parentheses are accepted only after a name that IsFunction finds.
                    tokenStack.Pop();

                    bool hasFunctionBefore = tokenStack.Any() && IsFunction(tokenStack.Peek().Value);
                    tokenStack.Push(previousToken.Value);

                    if (! hasFunctionBefore)
                    {
                        throw new EmptyParenthesesException(token);
                    }
                }

                // Flushes the operators inside this pair; if no ( remains, this ) has no partner.
                while (tokenStack.Count > 0 && tokenStack.Peek().Type != TokenType.OpenParen)
                {
                    rpnTokens.Add(tokenStack.Pop());
                }

                if (tokenStack.Count == 0) throw new MismatchedParenthesesException(token);

                tokenStack.Pop();

                // If a known function name waits below the (, it becomes a Function token whose
                // ParsedValue is the argument count. An identifier before ( that IsFunction does
                // not know stays on the stack and is later emitted as a plain operand.
                if (tokenStack.Any() && IsFunction(tokenStack.Peek().Value))
                {
                    Token functionToken = tokenStack.Pop();
                    int argCount = argumentCountStack.Any() ? argumentCountStack.Pop() : 0;

                    // An empty () has no commas, but its count started at 1, so it is corrected to
                    // 0 here.
                    if (previousToken?.Type == TokenType.OpenParen && argCount == 1)
                    {
                        argCount = 0;
                    }

                    rpnTokens.Add(new(functionToken.Value, TokenType.Function, functionToken.Position, functionToken.Length, argCount));
                }
            }

                break;
            }

            previousToken = token;
        }

        // Remaining operators are emitted in stack order; a leftover ( means a parenthesis was
        // never closed.
        while (tokenStack.Count > 0)
        {
            Token operatorToken = tokenStack.Pop();

            if (operatorToken.Type == TokenType.OpenParen) throw new MismatchedParenthesesException(operatorToken);
            rpnTokens.Add(operatorToken);
        }

        return rpnTokens;
    }

    /// <summary>
    /// Error messages show u- as -, the symbol that appears in the expression text.
    /// </summary>
    private static string? GetCleanTokenNameForError(Token token) =>
        token.Type switch
        {
            TokenType.Function => token.Value,
            TokenType.UnaryOperator when token.Value == UnaryMinusKey => "-",
            _ => token.Value
        };

    #endregion

    #region Execution Pipeline

    /// <summary>
    /// Shortcut that parses strictly, throwing on any error, and builds from the resulting postfix
    /// without the metadata checks of Analyze.
    /// </summary>
    public Expression BuildScalarTree(
        string expression,
        IReadOnlyDictionary<string, ParameterExpression> scalarContext,
        IReadOnlyDictionary<int, ParameterExpression> aggregatePlaceholders)
    {
        var parseResult = Parse(expression);
        
        return BuildScalarTree(parseResult.RpnTokens, scalarContext, aggregatePlaceholders);
    }

    /// <summary>
    /// scalarContext maps bare variable names (brackets stripped) to parameters, and its own key
    /// comparer decides case sensitivity. aggregatePlaceholders maps aggregate call ids, counted
    /// from 0 in postfix order, to parameters that stand for each aggregate's value.
    /// </summary>
    public Expression BuildScalarTree(
        IReadOnlyList<Token> rpnTokens,
        IReadOnlyDictionary<string, ParameterExpression> scalarContext,
        IReadOnlyDictionary<int, ParameterExpression> aggregatePlaceholders)
    {
        return BuildScalarTreeImpl(rpnTokens, scalarContext, aggregatePlaceholders);
    }

    /// <summary>
    /// Evaluates the postfix with a stack of Expression nodes. Operands push a node, and operators
    /// and functions pop their inputs and push the node they build. Exactly one node must remain at
    /// the end, and an empty postfix yields a null object constant. The steps mirror
    /// BuildQueryPlan, using the same operator transforms and overload search.
    /// </summary>
    private Expression BuildScalarTreeImpl(
        IReadOnlyList<Token> postfix,
        IReadOnlyDictionary<string, ParameterExpression> scalarContext,
        IReadOnlyDictionary<int, ParameterExpression> aggregatePlaceholders)
    {
        int aggregateCounter = 0;
        Stack<Expression> stack = [];
        
        foreach (Token token in postfix)
        {
            switch (token.Type)
            {
            case TokenType.Number:
            case TokenType.Keyword:
            case TokenType.StringLiteral:
                // The runtime type of the parsed value sets the constant's type, so 7 gives byte.
                // null has no value and becomes an object-typed null, which
                // UnifyOperandTypesForNull later retypes.
                Type type = token.ParsedValue?.GetType() ?? typeof(object);
                
                stack.Push(Constant(token.ParsedValue, type));
                break;

            case TokenType.Identifier:
                string constantName = SanitizeConstantName(token.Value);

                if (scalarContext.TryGetValue(constantName, out ParameterExpression? param))
                {
                    stack.Push(param);
                }
                else
                {
                    // A bare function name without parentheses gets a clearer error than an
                    // unknown variable.
                    if (IsFunction(constantName))
                    {
                        throw new MissingFunctionArgumentListException(token);
                    }

                    throw new UndefinedIdentifierException(token);
                }

                break;

            case TokenType.Function:
                string functionName = token.Value;

                int argCount = (int)token.ParsedValue!;

                if (stack.Count < argCount)
                    throw new InsufficientOperandsException(token);
                
                Expression[] args = new Expression[argCount];

                // Pops in reverse, so args[0] holds the leftmost argument.
                for (int i = argCount - 1; i >= 0; i--) args[i] = stack.Pop();

                MethodInfo? methodInfo = FindBestMethodOverload(functionName, args);

                if (methodInfo is null) throw new OverloadNotFoundException(token);

                // Aggregate calls are not compiled inline. Their popped arguments are dropped, and
                // the next placeholder, in call order, stands for the result.
                if (methodInfo.IsDefined(typeof(AggregateFunctionAttribute)))
                {
                    int aggregateId = aggregateCounter++;
                    
                    if (aggregatePlaceholders.TryGetValue(aggregateId, out ParameterExpression? aggregatePlaceholder))
                        stack.Push(aggregatePlaceholder);
                    else
                        throw new InvalidOperationException($"No placeholder parameter was provided for aggregate call ID '{aggregateId}' ({functionName}).");
                }
                else
                {
                    ParameterInfo[] parameters = methodInfo.GetParameters();
                    
                    // For a params method, the fixed arguments are converted to their parameter
                    // types and the rest are packed into one array of the element type.
                    // Concat("a", "b", "c") thus passes a new string[] holding all three. Overload
                    // scoring has already rejected arguments that cannot fit the element type.
                    if (parameters.LastOrDefault()?.IsDefined(typeof(ParamArrayAttribute)) == true)
                    {
                        List<Expression> convertedArgs = [];
                        int requiredParamCount = parameters.Length - 1;
                        Type? paramsElementType = parameters.Last().ParameterType.GetElementType();
                
                        for (int i = 0; i < requiredParamCount; i++)
                            convertedArgs.Add(Convert(args[i], parameters[i].ParameterType));
                        
                        var paramsArrayArgs = args.Skip(requiredParamCount).Select(arg => Convert(arg, paramsElementType)).ToArray();
                        NewArrayExpression arrayArg = NewArrayInit(paramsElementType, paramsArrayArgs);

                        convertedArgs.Add(arrayArg);
                        stack.Push(Call(methodInfo, convertedArgs));
                    }
                    else // Normal Method
                    {
                        // Scoring already demands equal counts for non-params methods; this guards
                        // the direct call path.
                        if (args.Length != parameters.Length)
                            throw new OverloadNotFoundException(token);

                        Expression[] promotedArgs = new Expression[args.Length];

                        for (int i = 0; i < args.Length; i++)
                        {
                            // Each argument is converted only when its type differs from the
                            // parameter's; a byte literal passed to Math.Sqrt(double) is wrapped
                            // in a Convert to double.
                            promotedArgs[i] = args[i].Type == parameters[i].ParameterType ? args[i] : Convert(args[i], parameters[i].ParameterType);
                        }

                        stack.Push(Call(methodInfo, promotedArgs));
                    }
                }

                break;

            case TokenType.Operator:
            case TokenType.UnaryOperator:
                var opDetails = _operators[token.Value];

                // Only u- and ! have precedence 6 with right associativity, so this pattern picks
                // out the unary entries; their transforms ignore the third argument.
                if (opDetails is { Associativity: Associativity.Right, Precedence: UnaryOperatorPrecedence })
                {
                    if (stack.Count < 1) throw new InsufficientOperandsException(token);
                    Expression operand = stack.Pop();
                    stack.Push(opDetails.SemanticTransform(token, operand, null!));
                }
                else
                {
                    if (stack.Count < 2) throw new InsufficientOperandsException(token);
                    Expression right = stack.Pop();
                    Expression left = stack.Pop();
                    stack.Push(opDetails.SemanticTransform(token, left, right));
                }

                break;

            case TokenType.StringContent:
                break;
            }
        }

        // A non-empty postfix that leaves no node, or more than one, is malformed; the error
        // points just past the last token.
        if (stack.Count == 0)
        {
            if (postfix.Any())
                throw new InvalidExpressionException("The expression structure is invalid.", postfix.Last(), true);

            return Constant(null);
        }

        if (stack.Count != 1)
            throw new InvalidExpressionException("The expression structure is invalid.", postfix.LastOrDefault(), true);

        return stack.Pop();
    }

    /// <summary>
    /// Gathers every public static method of each function type into a lookup keyed by name in any
    /// letter case, so sqrt, Sqrt and SQRT all reach Math.Sqrt, and overloads share one key. The
    /// result is kept until FunctionTypes changes.
    /// </summary>
    private ILookup<string, MethodInfo> GetFunctionCache() =>
        // Lazily create the cache if it doesn't exist
        _functionCache ??= FunctionTypes
            .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
            .ToLookup(m => m.Name, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Scores each overload of the name with CalculateMatchScore and keeps the lowest; ties keep
    /// the first one found. The test is strict against Int32.MaxValue, so an overload scored
    /// incompatible is never chosen, and an unknown name or a call with no fitting overload returns
    /// null. Example: Max(2, 3.5) has byte and double arguments. Max(double, double) costs 5 + 0,
    /// Max(decimal, decimal) costs 6 + 1, and the integer overloads reject the double, so the
    /// double version wins.
    /// </summary>
    private MethodInfo? FindBestMethodOverload(string name, Expression[] args)
    {
        Type[] argTypes = args.Select(a => a.Type).ToArray();
        var overloadCandidates = GetFunctionCache()[name];
        MethodInfo? bestMethod = null;
        int bestScore = Int32.MaxValue;

        foreach (MethodInfo candidate in overloadCandidates)
        {
            ParameterInfo[] parameters = candidate.GetParameters();
            int currentScore = CalculateMatchScore(parameters, argTypes);

            if (currentScore < bestScore)
            {
                bestScore = currentScore;
                bestMethod = candidate;
            }
        }

        return bestMethod;
    }
    
    /// <summary>
    /// Lower is better. An exact parameter adds 0, a numeric widening adds its TypePromotionOrder
    /// index gap, and a reference-compatible parameter adds 1; an argument that fits none of these
    /// makes the whole method Int32.MaxValue. Non-params methods need exactly as many arguments as
    /// parameters. Params methods start at 1 and add 1 per argument beyond the fixed ones, so an
    /// exact fixed overload beats a params one. Nullable argument types are not in the list, so
    /// int? only matches int? or a parameter assignable from it, such as object.
    /// </summary>
    private static int CalculateMatchScore(ParameterInfo[] parameters, Type[] argTypes)
    {
        const int PerfectMatchScore = 0;
        const int NumericPromotionPenalty = 1;
        const int InheritancePenalty = 1;
        const int ParamsArrayPenalty = 1;
        const int Incompatible = Int32.MaxValue;

        bool isParams = parameters.LastOrDefault()?.IsDefined(typeof(ParamArrayAttribute)) == true;

        // For direct methods
        if (! isParams)
        {
            if (parameters.Length != argTypes.Length) return Incompatible;

            int totalScore = 0;

            for (int i = 0; i < argTypes.Length; i++)
            {
                Type paramType = parameters[i].ParameterType;
                Type argType = argTypes[i];

                if (paramType == argType)
                {
                    totalScore += PerfectMatchScore;
                }
                else if (CanImplicitlyConvertTo(argType, paramType))
                {
                    // Reached only for numeric pairs where the parameter is at least as wide, so
                    // the gap is 0 or more: int to long adds 1, and byte to decimal adds 6.
                    totalScore += ((TypePromotionOrder.IndexOf(paramType) - TypePromotionOrder.IndexOf(argType)) * NumericPromotionPenalty);
                }
                else if (paramType.IsAssignableFrom(argType))
                {
                    totalScore += InheritancePenalty;
                }
                else
                {
                    return Incompatible;
                }
            }
            
            return totalScore;
        }

        // For params methods
        int paramsScore = ParamsArrayPenalty;
        ParameterInfo[] fixedParams = parameters.Take(parameters.Length - 1).ToArray();
        // Element type of the params array, such as string for string[].
        Type? elementType = parameters.Last().ParameterType.GetElementType();

        if (argTypes.Length < fixedParams.Length) return Incompatible;

        // Score the fixed arguments
        int availableArgs = argTypes.Length - fixedParams.Length;

        if (availableArgs > 0)
        {
            // A call that passes nothing to the params array pays only the base cost of 1.
            paramsScore += availableArgs; // Small penalty for providing many extra arguments
        }
        
        for (int i = 0; i < fixedParams.Length; i++)
        {
            Type paramType = fixedParams[i].ParameterType;
            Type argType = argTypes[i];
            
            if (paramType == argType)
            {
                paramsScore += PerfectMatchScore;
            }
            else if (CanImplicitlyConvertTo(argType, paramType))
            {
                paramsScore += ((TypePromotionOrder.IndexOf(paramType) - TypePromotionOrder.IndexOf(argType)) * NumericPromotionPenalty);
            }
            else if (paramType.IsAssignableFrom(argType))
            {
                paramsScore += InheritancePenalty;
            }
            else
            {
                return Incompatible;
            }
        }
        
        // Score the variable arguments
        for (int i = fixedParams.Length; i < argTypes.Length; i++)
        {
            Type argType = argTypes[i];
            
            if (argType == elementType)
            {
                paramsScore += PerfectMatchScore;
            }
            else if (CanImplicitlyConvertTo(argType, elementType))
            {
                paramsScore += ((TypePromotionOrder.IndexOf(elementType) - TypePromotionOrder.IndexOf(argType)) * NumericPromotionPenalty);
            }
            else if (elementType.IsAssignableFrom(argType))
            {
                paramsScore += InheritancePenalty;
            }
            else
            {
                return Incompatible;
            }
        }
        
        return paramsScore;
    }

    /// <summary>
    /// True only when both types are in TypePromotionOrder and the target is no narrower, which
    /// also allows long to float; nullable and other types return false.
    /// </summary>
    private static bool CanImplicitlyConvertTo(Type from, Type to)
    {
        int fromIndex = TypePromotionOrder.IndexOf(from);
        int toIndex = TypePromotionOrder.IndexOf(to);

        return fromIndex > -1 && toIndex > -1 && fromIndex <= toIndex;
    }
    
    /// <summary>
    /// A name counts as a function when any loaded type has a public static method of that name, in
    /// any letter case and with any parameters.
    /// </summary>
    private bool IsFunction(string name) => GetFunctionCache().Contains(name);

    #endregion

    #region New Query Plan Pipeline
        
    /// <summary>
    /// Parses strictly and then builds a QueryPlan, so any parse or analysis problem throws.
    /// getVariableMetadata receives each bare variable name, and a null result makes that name
    /// undefined.
    /// </summary>
    public QueryPlan Analyze(string expression, Func<string, ConstantInfo> getVariableMetadata)
    {
        var parseResult = Parse(expression);
        
        // The cast holds because ParseResult stores the List<Token> it was given.
        return BuildQueryPlan(expression, (List<Token>)parseResult.RpnTokens, getVariableMetadata);
    }
        
    /// <summary>
    /// Refuses a result that carries errors, attaching the first one as the inner exception;
    /// otherwise it analyses the stored postfix.
    /// </summary>
    public QueryPlan Analyze(ParseResult parseResult, Func<string, ConstantInfo> getVariableMetadata)
    {
        if (parseResult.HasErrors)
            throw new InvalidOperationException("Cannot analyze a parse result with errors.", parseResult.Errors.FirstOrDefault());

        return BuildQueryPlan(parseResult.ExpressionText, (List<Token>)parseResult.RpnTokens, getVariableMetadata);
    }

    /// <summary>
    /// Info about a constant expression.
    /// </summary>
    public record ConstantInfo(string Name, Type ResultType, int? Scale = null, string? WeightBy = null);

    /// <summary>
    /// Represents a validated and analyzed expression, acting as a factory for the compiled query pipeline.
    /// </summary>
    public class QueryPlan
    {
        /// <summary>
        /// The parser clone created for the analysis that produced this plan. The plan rebuilds its
        /// trees with it, so later changes to the original parser's FunctionTypes do not affect the
        /// plan.
        /// </summary>
        private readonly ExpressionParser _parser;

        /// <summary>The .NET type of the expression's result (e.g., typeof(double)).</summary>
        public Type ResultType
        {
            get;
        }

        /// <summary>The intermediate computational scale (number of decimal places)
        /// that should be maintained for this expression.</summary>
        public int? Scale
        {
            get;
        }
            
        /// <summary>The result of this expression can be weighted by the variable named by <see cref="WeightBy"/> if set.
        /// <br />
        /// No matter how complex the expression further up, the result is still weightable by this same constant.
        /// The expression (A + B) / FYD is weighted by FYD.</summary>
        public string? WeightBy
        {
            get;
        }

        /// <summary>
        /// Set when operands bring different weighting variables that no division rule resolves.
        /// </summary>
        public bool HasWeightingConflict
        {
            get;
        }

        /// <summary>
        /// Postfix tokens of just this sub-expression, in evaluation order: the children's tokens
        /// followed by this operator or function token.
        /// </summary>
        internal IReadOnlyList<Token> RpnTokens
        {
            get;
        }

        /// <summary>
        /// Variable names used outside the arguments of any aggregate call.
        /// </summary>
        public IReadOnlyCollection<string> TopLevelScalarConstants
        {
            get;
        }

        /// <summary>
        /// Every variable name in the expression, including those inside aggregate arguments.
        /// </summary>
        public IReadOnlyCollection<string> AllScalarConstants
        {
            get;
        }

        /// <summary>
        /// Aggregate calls anywhere below this plan, nested ones included, each with its id.
        /// </summary>
        public IReadOnlyCollection<AggregateCall> Aggregates
        {
            get;
        }

        /// <summary>
        /// Names of the non-aggregate functions called in this expression.
        /// </summary>
        public IReadOnlyCollection<string> Functions
        {
            get;
        }

        // Constructor for the base case: a single constant.
        internal QueryPlan(ConstantInfo constantInfo, ExpressionParser parser)
        {
            _parser = parser;
            ResultType = constantInfo.ResultType;
            Scale = constantInfo.Scale;
            WeightBy = constantInfo.WeightBy;
            HasWeightingConflict = false;
            
            string[] topLevel = [ constantInfo.Name ];
            IReadOnlyCollection<string> all = topLevel;

            TopLevelScalarConstants = topLevel;
            AllScalarConstants = all;
            Functions = [];
            Aggregates = [];
            // The postfix is a single Identifier holding the bare name; SanitizeConstantName
            // leaves a name without brackets as it is, so scalar lookups use it directly.
            RpnTokens = [new(constantInfo.Name, TokenType.Identifier, 0, constantInfo.Name.Length)];
        }
        
        internal QueryPlan(Type resultType, int? scale, string? weightBy, bool hasConflict, IReadOnlyCollection<string> topLevelConstants, IReadOnlyCollection<string> allConstants, IReadOnlyCollection<string> functions, IReadOnlyCollection<AggregateCall> aggregates, IReadOnlyList<Token> rpnTokens, ExpressionParser parser)
        {
            ResultType = resultType;
            Scale = scale;
            WeightBy = weightBy;
            HasWeightingConflict = hasConflict;
            TopLevelScalarConstants = topLevelConstants;
            AllScalarConstants = allConstants;
            Functions = functions;
            Aggregates = aggregates;
            RpnTokens = rpnTokens;
            _parser = parser;
        }

        /// <summary>
        /// Creates the final Expression tree for the current thread from the stored plan.
        /// </summary>
        public Expression CreateScalarExpression(IReadOnlyDictionary<string, ParameterExpression> scalarParameters, IReadOnlyDictionary<int, ParameterExpression> aggregatePlaceholders)
        {
            // Builds a fresh tree from the stored postfix on every call. The dictionaries must
            // cover every variable and aggregate id in the plan, or building throws.
            return _parser.BuildScalarTree(RpnTokens, scalarParameters, aggregatePlaceholders);
        }

        /// <summary>
        /// Creates the final delegate for the current thread from the stored plan.
        /// </summary>
        public Delegate CreateDelegate(IReadOnlyDictionary<string, ParameterExpression> allScalarParameters, IReadOnlyDictionary<int, ParameterExpression> aggregateParameters, IReadOnlyList<ParameterExpression> delegateParameters)
        {
            // Compiles a lambda over the built tree. delegateParameters must include the parameter
            // objects used in both dictionaries, because compiling a lambda that refers to an
            // unlisted parameter fails.
            return Expression.Lambda(CreateScalarExpression(allScalarParameters, aggregateParameters), delegateParameters).Compile();
        }
    }

    /// <summary>
    /// Marks a function-type method as an aggregate. Analysis records each call as an
    /// AggregateCall, and tree building puts a placeholder supplied by the caller in place of its
    /// value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AggregateFunctionAttribute: Attribute
    {
    }
    
    /// <summary>
    /// Combines the children's metadata for one operator or function. Variable, function and
    /// aggregate sets are unioned, with names compared in any letter case, and weighting is merged.
    /// For /, a denominator that has no weight of its own and uses exactly one variable makes that
    /// variable the weight and clears any conflict; otherwise the numerator's weight is kept. For
    /// all other operators and functions, a single distinct weight among the children is inherited,
    /// and several weights mark a conflict.
    /// </summary>
    private (IReadOnlyCollection<string> all, IReadOnlyCollection<string> topLevel, IReadOnlyCollection<string> functions, IReadOnlyCollection<AggregateCall> aggregates, string? weightBy, bool hasWeightingConflict) AggregateMetadata(string operatorOrFunction, params QueryPlan[] plans)
    {
        var allConstants = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var topLevelConstants = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var functions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var aggregates = new List<AggregateCall>();
        var weightingConstants = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        bool hasConflict = false;

        foreach (var plan in plans)
        {
            allConstants.UnionWith(plan.AllScalarConstants);
            topLevelConstants.UnionWith(plan.TopLevelScalarConstants);
            functions.UnionWith(plan.Functions);

            aggregates.AddRange(plan.Aggregates);

            if (plan.WeightBy != null)
                weightingConstants.Add(plan.WeightBy);
                
            if (plan.HasWeightingConflict)
                hasConflict = true;
        }

        string? finalWeightBy = null;

        if (operatorOrFunction == "/")
        {
            // Special Rule: (expression) / FYD is a weighted access
            var denominatorPlan = plans[1];

            // A numeric denominator such as 2 has no variables, so x / 2 keeps the numerator's
            // weight.
            if (denominatorPlan.WeightBy == null && denominatorPlan.AllScalarConstants.Count == 1)
            {
                finalWeightBy = denominatorPlan.AllScalarConstants.First();
                hasConflict = false;
            }
            else
            {
                finalWeightBy = plans[0].WeightBy;
                hasConflict = plans[0].HasWeightingConflict || plans[1].HasWeightingConflict;
            }
       }
       else
        {
            // With no weights at all, a conflict can still come from a child flag picked up in the
            // loop above.
            if (weightingConstants.Count == 1) finalWeightBy = weightingConstants.Single();
            else if (weightingConstants.Count > 1) hasConflict = true;
        }

        return (
            all: [.. allConstants],
            topLevel: [.. topLevelConstants],
            functions: [.. functions],
            aggregates: [.. aggregates.Distinct()],
            weightBy: finalWeightBy,
            hasWeightingConflict: hasConflict);
    }

    /// <summary>
    /// Estimates how many decimal places to keep. A function with no arguments gets 16 for a float,
    /// double or decimal return, 0 for an integral one, and null otherwise. + - % max min abs keep
    /// the largest child scale, * adds the scales, / and the listed transcendental functions use
    /// 16, and \ gives 0; a missing child scale counts as 0. So 1.25 * 0.5 has scale 2 + 1 = 3.
    /// Other names, ^ and comparisons included, take the largest child scale when the first operand
    /// is numeric, and null otherwise.
    /// </summary>
    private int? CalculateResultScale(string operatorOrFunction, MethodInfo? method, params QueryPlan[] plans)
    {
        if (plans.Length == 0)
        {
            if (method != null)
            {
                Type? t = GetUnderlyingType(method.ReturnType);

                if (TypePromotionOrder.Contains(t))
                {
                    return t == typeof(float) || t == typeof(double) || t == typeof(decimal) ? 16 : 0;
                }
            }

            return null;
        }
        
        // Additive/Max-Scale Operators
        switch (operatorOrFunction)
        {
        case "max":
        case "min":
        case "abs":
        case "%":
        case "+":
        case "-":
            return plans.Max(p => p.Scale ?? 0);

        // Summation-Scale Operators
        case "*":
            return plans.Sum(p => p.Scale ?? 0);

        // Result-Scale Operators (self-contained strategy)
        case "/":
            return 16; // Division is self-contained and produces a high-precision result.
        case "\\":
            return 0; // Intentionally ignored, calculate to zero. 

        // Transcendental Constants (self-contained strategy)
        case "sin":
        case "cos":
        case "tan":
        case "pow":
        case "sqrt":
            return 16; // The argument is self-contained; the function produces a high-precision result.
        }

        // Operators/functions without a specific scale rule
        QueryPlan? primaryPlan = plans.FirstOrDefault();
        
        if (primaryPlan != null && TypePromotionOrder.Contains(GetUnderlyingType(primaryPlan.ResultType)))
        {
            return plans.Max(p => p.Scale ?? 0);
        }

        return null;
    }

    #region Analyze Method

    //
    // Convert the RPN tokens into a query plan: return value is not the Expression tree, but only the variables involved,
    // the CLR return value and Scale info. A QueryPlan can be then asked to produce an Expression tree if needed.
    // 
    // When this method is done:
    // 1)    It is ensured that the expression is syntactically valid (no mismatched parenthesis of commas, no unknown tokens, etc)
    // 2)    It also ensures that the tokens are all valid
    //         - For variables, they are checked to exist and the returned ResultType CLR type is valid.
    //         - Functions and operators must have valid overloads for the provided arguments (intermediate results)
    //       That means there won't be exceptions when trying to build the Expression tree from the RPN tokes later.
    // It's cleaner and much quicker to always work with QueryPlan instead of expression trees when verifying if expressions
    // are valid and or producing metadata from them. Expression trees should only be produced at the last moment before compiling.
    // The execution however will always use a QueryPlan to create the Expression tree and complile the code on-demand.
    //
    // Scale calculations are not just an optimization but necessary in case of multiplications and similar operations.
    // 
    
    private QueryPlan BuildQueryPlan(string originalExpression, List<Token> postfix, Func<string, ConstantInfo?> getVariableMetadata)
    {
        // Each stack entry is the plan of one finished sub-expression. Operators and functions pop
        // their operand plans and push a combined plan, just as BuildScalarTreeImpl pushes
        // expression nodes.
        Stack<QueryPlan> stack = [];
        int aggregateIdCounter = 0;
        // One clone is shared by every plan made in this walk, so all of them keep the function
        // set present at analysis time.
        var clonedParser = Clone();
    
        foreach (Token token in postfix)
        {
            switch (token.Type)
            {
            case TokenType.Number:
            case TokenType.Keyword:
            case TokenType.StringLiteral:
                Type type = token.ParsedValue?.GetType() ?? typeof(object);
                // Scale is read from the literal text, so 1.25 gives 2 and 7 gives 0.
                int? scale = GetScaleFromNumberToken(token.Value);
                
                var plan = new QueryPlan(type, scale, null, false, [], [], [], [], [token], clonedParser);

                stack.Push(plan);

                break;

            case TokenType.Identifier:
                string constantName = SanitizeConstantName(token.Value);
                // A null result means the variable is unknown. A name that is a function gets the
                // missing-argument-list error instead.
                ConstantInfo? info = getVariableMetadata(constantName);

                if (info == null)
                {
                    if (IsFunction(constantName))
                    {
                        throw new MissingFunctionArgumentListException(token);
                    }

                    throw new UndefinedIdentifierException(token);
                }

                var constantPlan = new QueryPlan(info, clonedParser);
                stack.Push(constantPlan);

                break;

            case TokenType.Operator:
            case TokenType.UnaryOperator:
                var opDetails = _operators[token.Value];
                bool isUnary = opDetails is { Associativity: Associativity.Right, Precedence: UnaryOperatorPrecedence };
                int argCount = isUnary ? 1 : 2;

                if (stack.Count < argCount) throw new InsufficientOperandsException(token);

                QueryPlan[] operandPlans = new QueryPlan[argCount];

                for (int i = argCount - 1; i >= 0; i--) operandPlans[i] = stack.Pop();

                // Type checking runs the real operator transform on typed placeholder constants.
                // The same type errors that BuildScalarTreeImpl would raise therefore appear here,
                // and the node's type becomes the plan's result type before the node is discarded.
                Expression[] placeholders = operandPlans.Select(p => CreatePlaceholderExpression(p.ResultType)).ToArray();
                Expression resultPlaceholder = opDetails.SemanticTransform(token, placeholders[0], isUnary ? null! : placeholders[1]);

                var (finalAllConstants, finalConstants, functionNames, aggregates, weightBy, foundConflict) =
                    AggregateMetadata(token.Value, operandPlans);

                int? resultScale = CalculateResultScale(token.Value, null, operandPlans);

                // The children's postfix followed by this operator reproduces the postfix of this
                // sub-expression.
                var combinedOpTokens = operandPlans.SelectMany(p => p.RpnTokens)
                    .Concat([ token ]).ToList();

                var newOpPlan = new QueryPlan(resultPlaceholder.Type, resultScale, weightBy, foundConflict, finalConstants, finalAllConstants, functionNames, aggregates, combinedOpTokens, clonedParser);

                stack.Push(newOpPlan);

                break;

            case TokenType.Function:
                string functionName = token.Value;

                int argumentCount = (int)token.ParsedValue!;

                if (stack.Count < argumentCount)
                    throw new InsufficientOperandsException(token);

                QueryPlan[] argumentPlans = new QueryPlan[argumentCount];

                for (int j = argumentCount - 1; j >= 0; j--) argumentPlans[j] = stack.Pop();

                Expression[] argPlaceholders = argumentPlans.Select(p => CreatePlaceholderExpression(p.ResultType)).ToArray();
                // Overloads are chosen from placeholder arguments of the children's result types,
                // which are the types BuildScalarTreeImpl will see.
                MethodInfo? bestMethodForFunction = FindBestMethodOverload(functionName, argPlaceholders);
                
                if (bestMethodForFunction is null) throw new OverloadNotFoundException(token);

                var (funcAllConstants, funcConstants, funcFunctionNames, funcAggregates, funcWeight, funcConflict) =
                    AggregateMetadata(functionName.ToLower(), argumentPlans);

                // An aggregate adds its call record and clears the top-level variables, because
                // the variables in its arguments are consumed inside the aggregate;
                // AllScalarConstants still keeps them. aggregateIdCounter advances in postfix
                // order, matching the counter in BuildScalarTreeImpl.
                if (bestMethodForFunction.IsDefined(typeof(AggregateFunctionAttribute)))
                {
                    var resultRecord = new AggregateCall(aggregateIdCounter++, bestMethodForFunction,
                        argumentPlans);
                    funcAggregates = [ ..funcAggregates, resultRecord ];
                    funcConstants = [];
                }
                else
                {
                    funcFunctionNames = [..funcFunctionNames, functionName];
                }

                // Scale rules are keyed by the lowercased name, so SQRT and sqrt get the same
                // rule.
                int? funcScale = CalculateResultScale(functionName.ToLower(), bestMethodForFunction, argumentPlans);
                var combinedFuncTokens = argumentPlans.SelectMany(p => p.RpnTokens)
                    .Concat([ token ]).ToList();

                // The method's declared return type becomes the result type.
                var newFuncPlan = new QueryPlan(bestMethodForFunction.ReturnType, funcScale, funcWeight, funcConflict, funcConstants, funcAllConstants, funcFunctionNames, funcAggregates, combinedFuncTokens, clonedParser);

                stack.Push(newFuncPlan);

                break;

            case TokenType.StringContent:
                break;
            }
        }

        // An empty expression leaves no plan and also ends up here, whereas BuildScalarTreeImpl
        // returns a null constant for it. The error spans the whole text.
        if (stack.Count != 1)
            throw new InvalidExpressionException("The expression structure is invalid.", originalExpression);

        return stack.Pop();
    }
    
    #endregion
    
    /// <summary>
    /// Makes a constant of the given type that stands for a value during analysis: null for
    /// reference and nullable types, 1 for the listed numeric types, false for bool, and the
    /// default value otherwise. The transforms and the overload search look only at its type.
    /// </summary>
    private static Expression CreatePlaceholderExpression(Type type)
    {
        // If the type is nullable or a reference type, the default value is null.
        if (IsNullable(type) || !type.IsValueType)
        {
            return Constant(null, type);
        }
        
        // For value types, we want to avoid divide-by-zero errors during validation.
        // A non-zero value is the safest default for numeric types.
        if (TypePromotionOrder.Contains(type)) return Constant(System.Convert.ChangeType(1, type, CultureInfo.InvariantCulture), type);
        if (type == typeof(bool)) return Constant(false, type);

        // For structs or other value types, Default is the best we can do.
        return Default(type);
    }

    /// <summary>
    /// Calculates the intrinsic scale of a number token based on its textual representation.
    /// The scale is the number of digits after the decimal point.
    /// e.g., "12.345" has a scale of 3; "100" has a scale of 0.
    /// </summary>
    /// <param name="token">The string value of the number token (e.g., "12.34" or "42").</param>
    /// <returns>The number of decimal places inherent in the token.</returns>
    private static int? GetScaleFromNumberToken(string token)
    {
        int decimalPointIndex = token.IndexOf('.');

        // If there's no decimal point, the number is an integer with a scale of 0.
        if (decimalPointIndex == -1) return 0;

        // Find the length of the number part, excluding any non-digit suffix (e.g., the 'm' in "1.23m").
        char lastChar = token.Last();
        int numberPartLength = token.Length;

        // One trailing suffix letter is left out. For 1.25m the length 5 drops to 4, and 4 - 1 - 1
        // gives 2. Exponent digits are counted as well, so 1.5e3 gives 3.
        if (Char.IsLetter(lastChar))
        {
            numberPartLength--;
        }

        return numberPartLength - decimalPointIndex - 1;
    }
    #endregion

    /// <summary>
    /// Immutable token shared by the lexer and the parser; Position and Length locate it in the
    /// source for error reporting. ParsedValue holds the literal value for numbers, keywords and
    /// strings, the argument count as an int for Function tokens, and null otherwise. A default
    /// Token has a null Value, which Parse relies on.
    /// </summary>
    public readonly struct Token(
        string value, TokenType type, int position, int length, object? parsedValue = null)
    {
        public string Value
        {
            get;
        } = value;

        public TokenType Type
        {
            get;
        } = type;

        public int Position
        {
            get;
        } = position; // Track token's start position

        public int Length
        {
            get;
        } = length; // Track token's length

        public object? ParsedValue
        {
            get;
        } = parsedValue;

        public override string ToString() => $"'{Value}' ({Type})";
    }

    #region Expression Result Returned as ParseResult

    /// <summary>
    /// Outcome of Parse or TryParse. RawTokens are the lexer's tokens, Unknown ones included, and
    /// RpnTokens is empty when a syntax error stopped parsing.
    /// </summary>
    public class ParseResult
    {
        public string ExpressionText
        {
            get;
        }

        public IReadOnlyList<Token> RawTokens
        {
            get;
        }

        public IReadOnlyList<Token> RpnTokens
        {
            get;
        }

        public IReadOnlyList<ExpressionException> Errors
        {
            get;
        }

        public bool HasErrors => Errors.Any();

        internal ParseResult(
            string expressionText,
            List<Token> rawTokens,
            List<Token> rpnTokens,
            List<ExpressionException> errors)
        {
            ExpressionText = expressionText;
            RawTokens = rawTokens;
            RpnTokens = rpnTokens;
            Errors = errors;
        }
    }

    public enum Associativity
    {
        Left,
        Right
    }

    /// <summary>
    /// OpenQuote, StringContent, CloseQuote, OpenBracket and CloseBracket come only from the lexer
    /// and are merged away before the shunting-yard pass; UnaryOperator and Function are created
    /// only by ParseInternal.
    /// </summary>
    public enum TokenType
    {
        Number,
        StringContent,
        Keyword,
        Identifier,
        OpenParen,
        CloseParen,
        OpenBracket,
        CloseBracket,
        OpenQuote,
        CloseQuote,
        Comma,
        Operator,
        StringLiteral,

        UnaryOperator,
        Function,
        Expression,
        Unknown,
    }
    #endregion

    #region Exceptions

    /// <summary>
    /// Base of all expression errors, carrying the source span to highlight. The sourceText
    /// constructor marks the whole text, from 0 over its full length, and keeps that text.
    /// </summary>
    public abstract class ExpressionException(string message, Token token): Exception(message)
    {
        public int Position
        {
            get;
            protected set;
        } = token.Position;

        public int Length
        {
            get;
            protected set;
        } = token.Length;

        public string? SourceText
        {
            get;
            protected set;
        }

        protected ExpressionException(string message, string sourceText): this(message, new Token(sourceText, TokenType.Unknown, 0, sourceText.Length))
        {
            SourceText = sourceText;
        }
    }

    /// <summary>
    /// TryParse catches a SyntaxErrorException from parsing and stops before analysis. During
    /// analysis it catches any ExpressionException, syntax or semantic.
    /// </summary>
    public abstract class SyntaxErrorException(string message, Token token): ExpressionException(message, token);
    public abstract class SemanticErrorException: ExpressionException
    {
        protected SemanticErrorException(string message, Token token) : base(message, token)
        {
        }

        protected SemanticErrorException(string message, string sourceText) : base(message, sourceText)
        {
        }
    }
    
    #region Syntax Exceptions (Found by the Lexer/Tokenizer)

    public class MismatchedParenthesesException(Token token): SyntaxErrorException("The expression contains a mismatched parenthesis.", token);
    public class MisplacedCommaException(Token commaToken): SyntaxErrorException("Comma is used outside of a function's argument list.", commaToken);
    public class UnclosedStringLiteralException(Token openQuoteToken): SyntaxErrorException("The expression contains an unclosed string literal.", openQuoteToken);
    
    /// <summary>
    /// Raised during analysis or tree building when a known function name is used as a bare
    /// variable.
    /// </summary>
    public class MissingFunctionArgumentListException: SyntaxErrorException
    {
        public string FunctionName
        {
            get;
        }

        public MissingFunctionArgumentListException(Token functionToken)
            : base($"Function '{functionToken.Value}' must be followed by an argument list enclosed in parentheses.",
                functionToken)
        {
            FunctionName = functionToken.Value;
        }
    }
        
    public class InvalidFunctionArgumentException: SemanticErrorException
    {
        public InvalidFunctionArgumentException(string message, Token token): base(message, token)
        {
        }
    }
    
    public class EmptyParenthesesException(Token token): SyntaxErrorException("Expression contains empty parentheses '()'.", token);
        
    public class UnknownTokenException: SyntaxErrorException
    {
        public string TokenValue
        {
            get;
        }

        public UnknownTokenException(Token token)
            : base($"Unknown or invalid token: '{token.Value}'", token)
        {
            TokenValue = token.Value;
        }
    }

    public class MissingOperatorException(string message, Token token) : SyntaxErrorException(message, token);
        
    #endregion

    #region Semantic Exceptions (Found by the Parser/Analyzer)

        
    public class InsufficientOperandsException: SemanticErrorException
    {
        public string OperatorOrFunctionName
        {
            get;
        }

        public InsufficientOperandsException(Token token)
            : base($"Insufficient operands for operator or function '{GetCleanTokenNameForError(token)}'.", token)
        {
            // Uses the display form of the name, so a unary minus is reported as - rather than u-.
            OperatorOrFunctionName = GetCleanTokenNameForError(token);
        }
    }

    public class InvalidOperandTypeException : SemanticErrorException
    {
        public string OperatorSymbol
        {
            get;
        }

        public Type[] OperandTypes
        {
            get;
        }

        public InvalidOperandTypeException(string message, Token token, params Type[] operandTypes) : base(message, token)
        {
            OperatorSymbol = GetCleanTokenNameForError(token);
            OperandTypes = operandTypes;
        }
    }

    public class OverloadNotFoundException: SemanticErrorException
    {
        public string FunctionName
        {
            get;
        }

        public OverloadNotFoundException(Token token)
            : base($"No suitable overload found for function '{GetCleanTokenNameForError(token)}'.", token)
        {
            FunctionName = GetCleanTokenNameForError(token);
        }
    }

    public class UndefinedIdentifierException: SemanticErrorException
    {
        public string IdentifierName
        {
            get;
        }

        public UndefinedIdentifierException(Token token)
            : base($"Undefined variable or constant: '{SanitizeConstantName(token.Value)}'.", token)
        {
            IdentifierName = SanitizeConstantName(token.Value);
        }
    }

    public class InvalidExpressionException: SemanticErrorException
    {
        public InvalidExpressionException(string message, Token token, bool useLastTokenPosition): base(message, token)
        {
            // Points one character past the token: a token at 4 with length 3 gives position 7 and
            // length 1, which marks the end of the input.
            if (useLastTokenPosition)
            {
                Position = token.Position + token.Length;
                Length = 1; // One-character location for EOF issues
            }
        }
        
        public InvalidExpressionException(string message, string sourceText): base(message, sourceText)
        {
        }
    }

    /// <summary>
    /// Derives from InvalidOperandTypeException, so WrapBinary rethrows it unchanged.
    /// </summary>
    public class LogicalOperationOnNonBooleanException: InvalidOperandTypeException
    {
        public LogicalOperationOnNonBooleanException(Token token, Type actualType)
            : base($"Operator '{token.Value}' cannot be applied to an operand of type '{actualType.Name}'. A boolean is required.", token, actualType)
        {
        }
    }
    #endregion

    #endregion

    // PARSER/EXECUTION SPECIFIC CONSTANTS
    private const int UnaryOperatorPrecedence = 6;
    /// <summary>
    /// The lexer never yields u- as an operator, because u is lexed as an identifier, so this key
    /// cannot clash with an operator typed in an expression. Precedence 6 puts unary operators
    /// above ^.
    /// </summary>
    private const string UnaryMinusKey = "u-";

    /// <summary>
    /// Maps each symbol to its precedence, associativity and transform. It is filled in the
    /// constructor and read by ParseInternal, BuildScalarTreeImpl and BuildQueryPlan; every symbol
    /// the lexer emits as an Operator, plus u-, has an entry.
    /// </summary>
    private readonly Dictionary<string, (int Precedence, Associativity Associativity, Func<Token, Expression, Expression, Expression> SemanticTransform)> _operators;
    
    #region Expression Returned as Func<>

    /// <summary>
    /// Adapts a one-operand factory to the shared three-argument shape and ignores the right
    /// operand. Expression factories throw InvalidOperationException when an operator is not
    /// defined for a type, such as negating a string; that is turned into
    /// InvalidOperandTypeException with the token's span.
    /// </summary>
    private static Func<Token, Expression, Expression, Expression> WrapUnary(Func<Expression, Expression> factory)
    {
        return (token, operand, _) =>
        {
            try
            {
                return factory(operand);
            }
            catch (InvalidOperationException)
            {
                throw new InvalidOperandTypeException($"The unary operator '{token.Value}' is not defined for the type '{operand.Type.Name}'.", token, operand.Type);
            }
        };
    }

    /// <summary>
    /// A missing right operand means a binary transform was reached with one operand, and it is
    /// reported as insufficient operands. Errors the handlers raise themselves keep their specific
    /// message. Any other InvalidOperationException from the Expression factories becomes a generic
    /// operand-type error that names both types.
    /// </summary>
    private static Func<Token, Expression, Expression, Expression> WrapBinary(Func<Token, Expression, Expression, Expression> factory)
    {
        return (token, left, right) =>
        {
            if (right == null)
            {
                throw new InsufficientOperandsException(token);
            }

            try
            {
                return factory(token, left, right);
            }
            catch (InvalidOperandTypeException)
            {
                throw;
            }
            catch (InvalidOperationException)
            {
                throw new InvalidOperandTypeException($"The binary operator '{token.Value}' is not defined for the types '{left.Type.Name}' and '{right.Type.Name}'.",
                    token, left.Type, right.Type);
            }
        };
    }
    #endregion
}
