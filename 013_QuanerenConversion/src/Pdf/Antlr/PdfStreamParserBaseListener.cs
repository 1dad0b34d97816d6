namespace Quaneren.Conversion.Pdf.Antlr {

using Antlr4.Runtime.Misc;
using IErrorNode = Antlr4.Runtime.Tree.IErrorNode;
using ITerminalNode = Antlr4.Runtime.Tree.ITerminalNode;

/// <summary>
/// This class provides an empty implementation of <see cref="IPdfStreamParserListener"/>,
/// which can be extended to create a listener which only needs to handle a subset
/// of the available methods.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
[System.CLSCompliant(false)]
public class PdfStreamParserBaseListener : IPdfStreamParserListener {
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.array"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterArray([NotNull] PdfStreamParser.ArrayContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.array"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitArray([NotNull] PdfStreamParser.ArrayContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.dictionary"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDictionary([NotNull] PdfStreamParser.DictionaryContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.dictionary"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDictionary([NotNull] PdfStreamParser.DictionaryContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.@string"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterString([NotNull] PdfStreamParser.StringContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.@string"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitString([NotNull] PdfStreamParser.StringContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.@object"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterObject([NotNull] PdfStreamParser.ObjectContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.@object"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitObject([NotNull] PdfStreamParser.ObjectContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.content"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterContent([NotNull] PdfStreamParser.ContentContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.content"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitContent([NotNull] PdfStreamParser.ContentContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.stat"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStat([NotNull] PdfStreamParser.StatContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.stat"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStat([NotNull] PdfStreamParser.StatContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.b"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterB([NotNull] PdfStreamParser.BContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.b"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitB([NotNull] PdfStreamParser.BContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.bCap"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBCap([NotNull] PdfStreamParser.BCapContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.bCap"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBCap([NotNull] PdfStreamParser.BCapContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.bdc"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBdc([NotNull] PdfStreamParser.BdcContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.bdc"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBdc([NotNull] PdfStreamParser.BdcContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.bi"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBi([NotNull] PdfStreamParser.BiContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.bi"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBi([NotNull] PdfStreamParser.BiContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.bmc"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBmc([NotNull] PdfStreamParser.BmcContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.bmc"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBmc([NotNull] PdfStreamParser.BmcContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.bt"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBt([NotNull] PdfStreamParser.BtContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.bt"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBt([NotNull] PdfStreamParser.BtContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.bx"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBx([NotNull] PdfStreamParser.BxContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.bx"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBx([NotNull] PdfStreamParser.BxContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.c"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterC([NotNull] PdfStreamParser.CContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.c"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitC([NotNull] PdfStreamParser.CContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.cm"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCm([NotNull] PdfStreamParser.CmContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.cm"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCm([NotNull] PdfStreamParser.CmContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.cs"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCs([NotNull] PdfStreamParser.CsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.cs"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCs([NotNull] PdfStreamParser.CsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.d"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterD([NotNull] PdfStreamParser.DContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.d"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitD([NotNull] PdfStreamParser.DContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.do_object"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDo_object([NotNull] PdfStreamParser.Do_objectContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.do_object"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDo_object([NotNull] PdfStreamParser.Do_objectContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.dp"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDp([NotNull] PdfStreamParser.DpContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.dp"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDp([NotNull] PdfStreamParser.DpContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.d0"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterD0([NotNull] PdfStreamParser.D0Context context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.d0"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitD0([NotNull] PdfStreamParser.D0Context context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.d1"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterD1([NotNull] PdfStreamParser.D1Context context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.d1"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitD1([NotNull] PdfStreamParser.D1Context context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.emc"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEmc([NotNull] PdfStreamParser.EmcContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.emc"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEmc([NotNull] PdfStreamParser.EmcContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.et"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEt([NotNull] PdfStreamParser.EtContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.et"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEt([NotNull] PdfStreamParser.EtContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.ex"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEx([NotNull] PdfStreamParser.ExContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.ex"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEx([NotNull] PdfStreamParser.ExContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.f"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterF([NotNull] PdfStreamParser.FContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.f"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitF([NotNull] PdfStreamParser.FContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.g"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterG([NotNull] PdfStreamParser.GContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.g"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitG([NotNull] PdfStreamParser.GContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.gs"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterGs([NotNull] PdfStreamParser.GsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.gs"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitGs([NotNull] PdfStreamParser.GsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.h"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterH([NotNull] PdfStreamParser.HContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.h"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitH([NotNull] PdfStreamParser.HContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.i"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterI([NotNull] PdfStreamParser.IContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.i"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitI([NotNull] PdfStreamParser.IContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.j"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterJ([NotNull] PdfStreamParser.JContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.j"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitJ([NotNull] PdfStreamParser.JContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.k"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterK([NotNull] PdfStreamParser.KContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.k"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitK([NotNull] PdfStreamParser.KContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.l"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterL([NotNull] PdfStreamParser.LContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.l"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitL([NotNull] PdfStreamParser.LContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.m"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterM([NotNull] PdfStreamParser.MContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.m"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitM([NotNull] PdfStreamParser.MContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.mCap"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMCap([NotNull] PdfStreamParser.MCapContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.mCap"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMCap([NotNull] PdfStreamParser.MCapContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.mp"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMp([NotNull] PdfStreamParser.MpContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.mp"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMp([NotNull] PdfStreamParser.MpContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.n"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterN([NotNull] PdfStreamParser.NContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.n"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitN([NotNull] PdfStreamParser.NContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.q"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterQ([NotNull] PdfStreamParser.QContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.q"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitQ([NotNull] PdfStreamParser.QContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.re"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRe([NotNull] PdfStreamParser.ReContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.re"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRe([NotNull] PdfStreamParser.ReContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.rg"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRg([NotNull] PdfStreamParser.RgContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.rg"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRg([NotNull] PdfStreamParser.RgContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.ri"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRi([NotNull] PdfStreamParser.RiContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.ri"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRi([NotNull] PdfStreamParser.RiContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.s"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterS([NotNull] PdfStreamParser.SContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.s"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitS([NotNull] PdfStreamParser.SContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.sc"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSc([NotNull] PdfStreamParser.ScContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.sc"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSc([NotNull] PdfStreamParser.ScContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.sCap"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSCap([NotNull] PdfStreamParser.SCapContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.sCap"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSCap([NotNull] PdfStreamParser.SCapContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.scn"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterScn([NotNull] PdfStreamParser.ScnContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.scn"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitScn([NotNull] PdfStreamParser.ScnContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.sh"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSh([NotNull] PdfStreamParser.ShContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.sh"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSh([NotNull] PdfStreamParser.ShContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tc"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTc([NotNull] PdfStreamParser.TcContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tc"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTc([NotNull] PdfStreamParser.TcContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.td"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTd([NotNull] PdfStreamParser.TdContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.td"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTd([NotNull] PdfStreamParser.TdContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.textSingleQuote"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTextSingleQuote([NotNull] PdfStreamParser.TextSingleQuoteContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.textSingleQuote"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTextSingleQuote([NotNull] PdfStreamParser.TextSingleQuoteContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.textDoubleQuote"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTextDoubleQuote([NotNull] PdfStreamParser.TextDoubleQuoteContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.textDoubleQuote"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTextDoubleQuote([NotNull] PdfStreamParser.TextDoubleQuoteContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tf"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTf([NotNull] PdfStreamParser.TfContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tf"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTf([NotNull] PdfStreamParser.TfContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tj"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTj([NotNull] PdfStreamParser.TjContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tj"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTj([NotNull] PdfStreamParser.TjContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tl"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTl([NotNull] PdfStreamParser.TlContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tl"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTl([NotNull] PdfStreamParser.TlContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tm"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTm([NotNull] PdfStreamParser.TmContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tm"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTm([NotNull] PdfStreamParser.TmContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tr"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTr([NotNull] PdfStreamParser.TrContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tr"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTr([NotNull] PdfStreamParser.TrContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.ts"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTs([NotNull] PdfStreamParser.TsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.ts"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTs([NotNull] PdfStreamParser.TsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tStar"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTStar([NotNull] PdfStreamParser.TStarContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tStar"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTStar([NotNull] PdfStreamParser.TStarContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tw"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTw([NotNull] PdfStreamParser.TwContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tw"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTw([NotNull] PdfStreamParser.TwContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.tz"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTz([NotNull] PdfStreamParser.TzContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.tz"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTz([NotNull] PdfStreamParser.TzContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.v"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterV([NotNull] PdfStreamParser.VContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.v"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitV([NotNull] PdfStreamParser.VContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.w"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterW([NotNull] PdfStreamParser.WContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.w"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitW([NotNull] PdfStreamParser.WContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.wCap"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWCap([NotNull] PdfStreamParser.WCapContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.wCap"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWCap([NotNull] PdfStreamParser.WCapContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="PdfStreamParser.y"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterY([NotNull] PdfStreamParser.YContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="PdfStreamParser.y"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitY([NotNull] PdfStreamParser.YContext context) { }

	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void EnterEveryRule([NotNull] Antlr4.Runtime.ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void ExitEveryRule([NotNull] Antlr4.Runtime.ParserRuleContext context) { }

	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitTerminal([NotNull] ITerminalNode node) { }

	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitErrorNode([NotNull] IErrorNode node) { }
}
} // namespace Quaneren.Conversion.Pdf.Antlr
