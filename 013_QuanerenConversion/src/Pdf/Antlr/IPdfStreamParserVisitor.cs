namespace Quaneren.Conversion.Pdf.Antlr {

using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;

/// <summary>
/// This interface defines a complete generic visitor for a parse tree produced
/// by <see cref="PdfStreamParser"/>.
/// </summary>
/// <typeparam name="Result">The return type of the visit operation.</typeparam>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
[System.CLSCompliant(false)]
public interface IPdfStreamParserVisitor<Result> : IParseTreeVisitor<Result> {
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.array"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitArray([NotNull] PdfStreamParser.ArrayContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.dictionary"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDictionary([NotNull] PdfStreamParser.DictionaryContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.string"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitString([NotNull] PdfStreamParser.StringContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.object"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitObject([NotNull] PdfStreamParser.ObjectContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.content"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitContent([NotNull] PdfStreamParser.ContentContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.stat"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitStat([NotNull] PdfStreamParser.StatContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.b"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitB([NotNull] PdfStreamParser.BContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.bCap"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitBCap([NotNull] PdfStreamParser.BCapContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.bdc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitBdc([NotNull] PdfStreamParser.BdcContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.bi"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitBi([NotNull] PdfStreamParser.BiContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.bmc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitBmc([NotNull] PdfStreamParser.BmcContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.bt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitBt([NotNull] PdfStreamParser.BtContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.bx"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitBx([NotNull] PdfStreamParser.BxContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.c"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitC([NotNull] PdfStreamParser.CContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.cm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitCm([NotNull] PdfStreamParser.CmContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.cs"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitCs([NotNull] PdfStreamParser.CsContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.d"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitD([NotNull] PdfStreamParser.DContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.do_object"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDo_object([NotNull] PdfStreamParser.Do_objectContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.dp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDp([NotNull] PdfStreamParser.DpContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.d0"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitD0([NotNull] PdfStreamParser.D0Context context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.d1"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitD1([NotNull] PdfStreamParser.D1Context context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.emc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitEmc([NotNull] PdfStreamParser.EmcContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.et"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitEt([NotNull] PdfStreamParser.EtContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.ex"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitEx([NotNull] PdfStreamParser.ExContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.f"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitF([NotNull] PdfStreamParser.FContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.g"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitG([NotNull] PdfStreamParser.GContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.gs"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitGs([NotNull] PdfStreamParser.GsContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.h"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitH([NotNull] PdfStreamParser.HContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.i"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitI([NotNull] PdfStreamParser.IContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.j"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitJ([NotNull] PdfStreamParser.JContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.k"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitK([NotNull] PdfStreamParser.KContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.l"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitL([NotNull] PdfStreamParser.LContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.m"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitM([NotNull] PdfStreamParser.MContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.mCap"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitMCap([NotNull] PdfStreamParser.MCapContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.mp"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitMp([NotNull] PdfStreamParser.MpContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.n"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitN([NotNull] PdfStreamParser.NContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.q"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitQ([NotNull] PdfStreamParser.QContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.re"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitRe([NotNull] PdfStreamParser.ReContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.rg"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitRg([NotNull] PdfStreamParser.RgContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.ri"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitRi([NotNull] PdfStreamParser.RiContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.s"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitS([NotNull] PdfStreamParser.SContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.sc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSc([NotNull] PdfStreamParser.ScContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.sCap"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSCap([NotNull] PdfStreamParser.SCapContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.scn"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitScn([NotNull] PdfStreamParser.ScnContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.sh"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSh([NotNull] PdfStreamParser.ShContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.tc"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTc([NotNull] PdfStreamParser.TcContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.td"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTd([NotNull] PdfStreamParser.TdContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.textSingleQuote"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTextSingleQuote([NotNull] PdfStreamParser.TextSingleQuoteContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.textDoubleQuote"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTextDoubleQuote([NotNull] PdfStreamParser.TextDoubleQuoteContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.tf"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTf([NotNull] PdfStreamParser.TfContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.tj"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTj([NotNull] PdfStreamParser.TjContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.tl"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTl([NotNull] PdfStreamParser.TlContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.tm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTm([NotNull] PdfStreamParser.TmContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.tr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTr([NotNull] PdfStreamParser.TrContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.ts"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTs([NotNull] PdfStreamParser.TsContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.tStar"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTStar([NotNull] PdfStreamParser.TStarContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.tw"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTw([NotNull] PdfStreamParser.TwContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.tz"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTz([NotNull] PdfStreamParser.TzContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.v"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitV([NotNull] PdfStreamParser.VContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.w"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitW([NotNull] PdfStreamParser.WContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.wCap"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitWCap([NotNull] PdfStreamParser.WCapContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="PdfStreamParser.y"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitY([NotNull] PdfStreamParser.YContext context);
}
} // namespace Quaneren.Conversion.Pdf.Antlr
