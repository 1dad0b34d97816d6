namespace Quaneren.Conversion.Pdf.Antlr {

using Antlr4.Runtime.Misc;
using IErrorNode = Antlr4.Runtime.Tree.IErrorNode;
using ITerminalNode = Antlr4.Runtime.Tree.ITerminalNode;
using IToken = Antlr4.Runtime.IToken;
using ParserRuleContext = Antlr4.Runtime.ParserRuleContext;

/// <summary>
/// This interface defines a complete listener for a parse tree produced by
/// <see cref="PdfStreamParser"/>.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
[System.CLSCompliant(false)]
public interface IPdfStreamParserListener : Antlr4.Runtime.Tree.IParseTreeListener {
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.array"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterArray([NotNull] PdfStreamParser.ArrayContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.array"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitArray([NotNull] PdfStreamParser.ArrayContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.dictionary"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterDictionary([NotNull] PdfStreamParser.DictionaryContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.dictionary"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitDictionary([NotNull] PdfStreamParser.DictionaryContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.string"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterString([NotNull] PdfStreamParser.StringContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.string"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitString([NotNull] PdfStreamParser.StringContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.object"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterObject([NotNull] PdfStreamParser.ObjectContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.object"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitObject([NotNull] PdfStreamParser.ObjectContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.content"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterContent([NotNull] PdfStreamParser.ContentContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.content"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitContent([NotNull] PdfStreamParser.ContentContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.stat"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterStat([NotNull] PdfStreamParser.StatContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.stat"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitStat([NotNull] PdfStreamParser.StatContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.b"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterB([NotNull] PdfStreamParser.BContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.b"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitB([NotNull] PdfStreamParser.BContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.bCap"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBCap([NotNull] PdfStreamParser.BCapContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.bCap"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBCap([NotNull] PdfStreamParser.BCapContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.bdc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBdc([NotNull] PdfStreamParser.BdcContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.bdc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBdc([NotNull] PdfStreamParser.BdcContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.bi"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBi([NotNull] PdfStreamParser.BiContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.bi"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBi([NotNull] PdfStreamParser.BiContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.bmc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBmc([NotNull] PdfStreamParser.BmcContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.bmc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBmc([NotNull] PdfStreamParser.BmcContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.bt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBt([NotNull] PdfStreamParser.BtContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.bt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBt([NotNull] PdfStreamParser.BtContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.bx"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBx([NotNull] PdfStreamParser.BxContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.bx"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBx([NotNull] PdfStreamParser.BxContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.c"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterC([NotNull] PdfStreamParser.CContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.c"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitC([NotNull] PdfStreamParser.CContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.cm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCm([NotNull] PdfStreamParser.CmContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.cm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCm([NotNull] PdfStreamParser.CmContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.cs"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCs([NotNull] PdfStreamParser.CsContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.cs"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCs([NotNull] PdfStreamParser.CsContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.d"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterD([NotNull] PdfStreamParser.DContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.d"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitD([NotNull] PdfStreamParser.DContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.do_object"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterDo_object([NotNull] PdfStreamParser.Do_objectContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.do_object"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitDo_object([NotNull] PdfStreamParser.Do_objectContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.dp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterDp([NotNull] PdfStreamParser.DpContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.dp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitDp([NotNull] PdfStreamParser.DpContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.d0"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterD0([NotNull] PdfStreamParser.D0Context context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.d0"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitD0([NotNull] PdfStreamParser.D0Context context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.d1"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterD1([NotNull] PdfStreamParser.D1Context context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.d1"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitD1([NotNull] PdfStreamParser.D1Context context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.emc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterEmc([NotNull] PdfStreamParser.EmcContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.emc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitEmc([NotNull] PdfStreamParser.EmcContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.et"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterEt([NotNull] PdfStreamParser.EtContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.et"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitEt([NotNull] PdfStreamParser.EtContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.ex"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterEx([NotNull] PdfStreamParser.ExContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.ex"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitEx([NotNull] PdfStreamParser.ExContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.f"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterF([NotNull] PdfStreamParser.FContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.f"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitF([NotNull] PdfStreamParser.FContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.g"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterG([NotNull] PdfStreamParser.GContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.g"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitG([NotNull] PdfStreamParser.GContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.gs"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterGs([NotNull] PdfStreamParser.GsContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.gs"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitGs([NotNull] PdfStreamParser.GsContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.h"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterH([NotNull] PdfStreamParser.HContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.h"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitH([NotNull] PdfStreamParser.HContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.i"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterI([NotNull] PdfStreamParser.IContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.i"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitI([NotNull] PdfStreamParser.IContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.j"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterJ([NotNull] PdfStreamParser.JContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.j"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitJ([NotNull] PdfStreamParser.JContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.k"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterK([NotNull] PdfStreamParser.KContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.k"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitK([NotNull] PdfStreamParser.KContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.l"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterL([NotNull] PdfStreamParser.LContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.l"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitL([NotNull] PdfStreamParser.LContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.m"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterM([NotNull] PdfStreamParser.MContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.m"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitM([NotNull] PdfStreamParser.MContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.mCap"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterMCap([NotNull] PdfStreamParser.MCapContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.mCap"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitMCap([NotNull] PdfStreamParser.MCapContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.mp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterMp([NotNull] PdfStreamParser.MpContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.mp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitMp([NotNull] PdfStreamParser.MpContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.n"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterN([NotNull] PdfStreamParser.NContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.n"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitN([NotNull] PdfStreamParser.NContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.q"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterQ([NotNull] PdfStreamParser.QContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.q"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitQ([NotNull] PdfStreamParser.QContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.re"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRe([NotNull] PdfStreamParser.ReContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.re"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRe([NotNull] PdfStreamParser.ReContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.rg"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRg([NotNull] PdfStreamParser.RgContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.rg"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRg([NotNull] PdfStreamParser.RgContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.ri"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRi([NotNull] PdfStreamParser.RiContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.ri"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRi([NotNull] PdfStreamParser.RiContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.s"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterS([NotNull] PdfStreamParser.SContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.s"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitS([NotNull] PdfStreamParser.SContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.sc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSc([NotNull] PdfStreamParser.ScContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.sc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSc([NotNull] PdfStreamParser.ScContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.sCap"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSCap([NotNull] PdfStreamParser.SCapContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.sCap"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSCap([NotNull] PdfStreamParser.SCapContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.scn"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterScn([NotNull] PdfStreamParser.ScnContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.scn"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitScn([NotNull] PdfStreamParser.ScnContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.sh"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSh([NotNull] PdfStreamParser.ShContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.sh"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSh([NotNull] PdfStreamParser.ShContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTc([NotNull] PdfStreamParser.TcContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTc([NotNull] PdfStreamParser.TcContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.td"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTd([NotNull] PdfStreamParser.TdContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.td"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTd([NotNull] PdfStreamParser.TdContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.textSingleQuote"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTextSingleQuote([NotNull] PdfStreamParser.TextSingleQuoteContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.textSingleQuote"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTextSingleQuote([NotNull] PdfStreamParser.TextSingleQuoteContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.textDoubleQuote"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTextDoubleQuote([NotNull] PdfStreamParser.TextDoubleQuoteContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.textDoubleQuote"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTextDoubleQuote([NotNull] PdfStreamParser.TextDoubleQuoteContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tf"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTf([NotNull] PdfStreamParser.TfContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tf"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTf([NotNull] PdfStreamParser.TfContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tj"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTj([NotNull] PdfStreamParser.TjContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tj"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTj([NotNull] PdfStreamParser.TjContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tl"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTl([NotNull] PdfStreamParser.TlContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tl"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTl([NotNull] PdfStreamParser.TlContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTm([NotNull] PdfStreamParser.TmContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTm([NotNull] PdfStreamParser.TmContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTr([NotNull] PdfStreamParser.TrContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTr([NotNull] PdfStreamParser.TrContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.ts"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTs([NotNull] PdfStreamParser.TsContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.ts"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTs([NotNull] PdfStreamParser.TsContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tStar"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTStar([NotNull] PdfStreamParser.TStarContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tStar"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTStar([NotNull] PdfStreamParser.TStarContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tw"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTw([NotNull] PdfStreamParser.TwContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tw"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTw([NotNull] PdfStreamParser.TwContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tz"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTz([NotNull] PdfStreamParser.TzContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tz"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTz([NotNull] PdfStreamParser.TzContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.v"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterV([NotNull] PdfStreamParser.VContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.v"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitV([NotNull] PdfStreamParser.VContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.w"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterW([NotNull] PdfStreamParser.WContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.w"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitW([NotNull] PdfStreamParser.WContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.wCap"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterWCap([NotNull] PdfStreamParser.WCapContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.wCap"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitWCap([NotNull] PdfStreamParser.WCapContext context);
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.y"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterY([NotNull] PdfStreamParser.YContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.y"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitY([NotNull] PdfStreamParser.YContext context);
}
} // namespace Quaneren.Conversion.Pdf.Antlr
