/*
 * Parser of a PDF page content stream: a sequence of statements, each its operands followed
 * by its operator (PDF 1.7, 7.8.2). One rule per operator; operators that differ only in case
 * or by a trailing '*' share a rule, and the visitor reads the operator text where it matters.
 */
parser grammar PdfStreamParser;

options { tokenVocab = PdfStreamLexer; }

array : ARRAY_START object* ARRAY_END ;

dictionary : DICTIONARY_START ( NAME object )* DICTIONARY_END ;

string : LITERAL_STRING | HEX_STRING ;

object : NUMBER | NAME | string | array | dictionary | TRUE | FALSE | NULL ;

content : stat* EOF ;

stat
    : b | bCap | bdc | bi | bmc | bt | bx | c | cm | cs | d | do_object | dp | d0 | d1 | emc | et | ex
    | f | g | gs | h | i | j | k | l | m | mCap | mp | n | q | re | rg | ri | s | sc | sCap | scn | sh
    | tc | td | textSingleQuote | textDoubleQuote | tf | tj | tl | tm | tr | ts | tStar | tw | tz
    | v | w | wCap | y
    ;

b : CLOSE_FILL_STROKE ;
bCap : FILL_STROKE ;
bdc : NAME ( NAME | dictionary ) BEGIN_MARKED_CONTENT_PROPS ;
bi : BEGIN_INLINE_IMAGE ( NAME object )* INLINE_IMAGE_DATA ;
bmc : NAME BEGIN_MARKED_CONTENT ;
bt : BEGIN_TEXT ;
bx : BEGIN_COMPATIBILITY ;
c : NUMBER NUMBER NUMBER NUMBER NUMBER NUMBER CURVE_TO ;
cm : NUMBER NUMBER NUMBER NUMBER NUMBER NUMBER CONCAT_MATRIX ;
cs : NAME SET_COLOR_SPACE ;
d : array NUMBER SET_DASH ;
do_object : NAME DO_XOBJECT ;
dp : NAME ( NAME | dictionary ) MARK_POINT_PROPS ;
d0 : NUMBER NUMBER SET_CHAR_WIDTH ;
d1 : NUMBER NUMBER NUMBER NUMBER NUMBER NUMBER SET_CACHE_DEVICE ;
emc : END_MARKED_CONTENT ;
et : END_TEXT ;
ex : END_COMPATIBILITY ;
f : FILL ;
g : NUMBER SET_GRAY ;
gs : NAME SET_EXT_G_STATE ;
h : CLOSE_PATH ;
i : NUMBER SET_FLATNESS ;
j : NUMBER SET_LINE_JOIN_CAP ;
k : NUMBER NUMBER NUMBER NUMBER SET_CMYK_COLOR ;
l : NUMBER NUMBER LINE_TO ;
m : NUMBER NUMBER MOVE_TO ;
mCap : NUMBER SET_MITER_LIMIT ;
mp : NAME MARK_POINT ;
n : END_PATH ;
q : SAVE_RESTORE ;
re : NUMBER NUMBER NUMBER NUMBER RECTANGLE ;
rg : NUMBER NUMBER NUMBER SET_RGB_COLOR ;
ri : NAME SET_RENDERING_INTENT ;
s : CLOSE_STROKE ;
sc : NUMBER+ SET_COLOR ;
sCap : STROKE ;
scn : NUMBER* NAME? SET_COLOR_N ;
sh : NAME SHADING_FILL ;
tc : NUMBER SET_CHAR_SPACING ;
td : NUMBER NUMBER MOVE_TEXT ;
textSingleQuote : string NEXT_LINE_SHOW_TEXT ;
textDoubleQuote : NUMBER NUMBER string NEXT_LINE_SPACING_SHOW_TEXT ;
tf : NAME NUMBER SET_FONT ;
tj : ( string | array ) SHOW_TEXT ;
tl : NUMBER SET_LEADING ;
tm : NUMBER NUMBER NUMBER NUMBER NUMBER NUMBER SET_TEXT_MATRIX ;
tr : NUMBER SET_TEXT_RENDER ;
ts : NUMBER SET_TEXT_RISE ;
tStar : NEXT_LINE ;
tw : NUMBER SET_WORD_SPACING ;
tz : NUMBER SET_HORIZONTAL_SCALING ;
v : NUMBER NUMBER NUMBER NUMBER CURVE_TO_START ;
w : NUMBER SET_LINE_WIDTH ;
wCap : CLIP ;
y : NUMBER NUMBER NUMBER NUMBER CURVE_TO_END ;
