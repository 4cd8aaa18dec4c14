using System;
using System.Collections.Generic;
using ExprParser;
using Xunit;

public class ExprTests
{
    static OptExprWrapper Wrap(string text) => OptExprWrapper.FromExpr(Expr.FromString(text), new List<string>(), new List<string>(), null);

    static object Calc(OptExprWrapper w) => w.Calc(new Dictionary<string, double> { { "x", 1 }, { "y", 2 } }, new Dictionary<string, string> { { "s", "ab" } });

    [Theory]
    [InlineData("1+2*3", 7.0)]
    [InlineData("(1+2)*3", 9.0)]
    [InlineData("2^3^2", 512.0)]
    [InlineData("10-4-3", 3.0)]
    [InlineData("8/2/2", 2.0)]
    [InlineData("-x+5", 4.0)]
    [InlineData("\"ab\"*3", "ababab")]
    [InlineData("\"n=\"+x", "n=1")]
    [InlineData("Length(s)*2*3*x", 12.0)]
    [InlineData("(\"ab\"*x)*2", "abab")]
    [InlineData("(\"ab\"*x)*y", "abab")]
    [InlineData("Ord(\"A\")", 65.0)]
    [InlineData("Num(\"2.5\")*2", 5.0)]
    [InlineData("Str(1.5)+\"!\"", "1.5!")]
    [InlineData("x*2+Length(s)^2", 6.0)]
    public void ParsesConvertsAndCalculates(string text, object expected)
    {
        Assert.Equal(expected, Calc(Wrap(text)));
    }

    [Fact]
    public void ParsedTreeFollowsPrecedenceAndSplitsArgumentsAtTopLevelCommas()
    {
        Assert.Equal("(+[a]-[(*[b*PowExpr(c^[d,e])]/[f])])", Expr.FromString("a-b*c^d^e/f").ToString());
        Assert.Equal("f(\"a,b\",g(1,(+[2]-[3])),x)", Expr.FromString("f(\"a,b\",g(1,(2-3)),x)").ToString());
        Assert.Equal("f()", Expr.FromString("f()").ToString());
    }

    [Fact]
    public void LiteralsFoldAndOtherFactorsStay()
    {
        Assert.IsType<OptNLiteralExpr>(Wrap("2^3^2+1").GetMain());
        Assert.IsType<OptSLiteralExpr>(Wrap("Str(2)+\"a\"*2").GetMain());
        var w = Wrap("x*2*3");
        Assert.IsNotType<OptNLiteralExpr>(w.GetMain());
        Assert.Equal(6.0, Calc(w));
    }

    [Fact]
    public void OptimizeRebindsTypedVariablesAndFinalOptimizeReadsUnknownAsNull()
    {
        var w = Wrap("x+1");
        w.Optimize(new List<string> { "x" }, new List<string>());
        Assert.IsAssignableFrom<OptNExprBase>(w.GetMain());
        Assert.Equal(2.0, Calc(w));

        w = Wrap("Str(z)+s");
        w.FinalOptimize(new List<string>(), new List<string> { "s" });
        Assert.Equal("ab", Calc(w));
    }

    [Theory]
    [InlineData("1+", typeof(EmptyExprException))]
    [InlineData("a$b", typeof(InvalidCharException))]
    [InlineData("Foo(1)", typeof(UnknownFunctionNameException))]
    [InlineData("Length(1,2)", typeof(InvalidFuncParamCountException))]
    [InlineData("Length(5)", typeof(InvalidFuncParamTypesException))]
    [InlineData("\"a\"-\"b\"", typeof(CannotSubStringExprException))]
    [InlineData("\"a\"/2", typeof(CannotDivStringExprException))]
    [InlineData("(1+2", typeof(ReadingOutOfRangeException))]
    [InlineData("\"ab", typeof(ReadingOutOfRangeException))]
    [InlineData("2^\"a\"", typeof(ExpectedNumValueException))]
    [InlineData("\"a\"*\"b\"", typeof(CannotMltALotStringsException))]
    public void InvalidExpressionsRaiseTheirException(string text, Type exception)
    {
        Assert.Throws(exception, () => Wrap(text));
    }

    [Fact]
    public void RunTimeErrorsOfUntypedOperands()
    {
        Assert.Throws<ExpectedNumValueException>(() => Calc(Wrap("x^s")));
        Assert.Throws<InvalidFuncParamTypesException>(() => Calc(Wrap("Length(x)")));
        Assert.Throws<CanNotMltNegStringException>(() => Calc(Wrap("s*(0-y)")));
    }
}
