namespace ExpressionParser;
