/*
 * Lexer of a PDF page content stream (PDF 1.7, 7.8.2 and Annex A): operands, operators,
 * comments and white space. PdfStreamParser.g4 takes its tokens.
 */
lexer grammar PdfStreamLexer;

// Operators, in the order of the operator summary (Annex A).
CLOSE_FILL_STROKE : 'b' | 'b*' ;
FILL_STROKE : 'B' | 'B*' ;
BEGIN_MARKED_CONTENT_PROPS : 'BDC' ;
BEGIN_INLINE_IMAGE : 'BI' ;
BEGIN_MARKED_CONTENT : 'BMC' ;
BEGIN_TEXT : 'BT' ;
BEGIN_COMPATIBILITY : 'BX' ;
CURVE_TO : 'c' ;
CONCAT_MATRIX : 'cm' ;
SET_COLOR_SPACE : 'CS' | 'cs' ;
SET_DASH : 'd' ;
SET_CHAR_WIDTH : 'd0' ;
SET_CACHE_DEVICE : 'd1' ;
DO_XOBJECT : 'Do' ;
MARK_POINT_PROPS : 'DP' ;
END_MARKED_CONTENT : 'EMC' ;
END_TEXT : 'ET' ;
END_COMPATIBILITY : 'EX' ;
FILL : 'f' | 'F' | 'f*' ;
SET_GRAY : 'g' | 'G' ;
SET_EXT_G_STATE : 'gs' ;
CLOSE_PATH : 'h' ;
SET_FLATNESS : 'i' ;
SET_LINE_JOIN_CAP : 'j' | 'J' ;
SET_CMYK_COLOR : 'k' | 'K' ;
LINE_TO : 'l' ;
MOVE_TO : 'm' ;
SET_MITER_LIMIT : 'M' ;
MARK_POINT : 'MP' ;
END_PATH : 'n' ;
SAVE_RESTORE : 'q' | 'Q' ;
RECTANGLE : 're' ;
SET_RGB_COLOR : 'rg' | 'RG' ;
SET_RENDERING_INTENT : 'ri' ;
CLOSE_STROKE : 's' ;
SET_COLOR : 'sc' | 'SC' ;
STROKE : 'S' ;
SET_COLOR_N : 'scn' | 'SCN' ;
SHADING_FILL : 'sh' ;
SET_CHAR_SPACING : 'Tc' ;
MOVE_TEXT : 'Td' | 'TD' ;
NEXT_LINE_SHOW_TEXT : '\'' ;
NEXT_LINE_SPACING_SHOW_TEXT : '"' ;
SET_FONT : 'Tf' ;
SHOW_TEXT : 'Tj' | 'TJ' ;
SET_LEADING : 'TL' ;
SET_TEXT_MATRIX : 'Tm' ;
SET_TEXT_RENDER : 'Tr' ;
SET_TEXT_RISE : 'Ts' ;
NEXT_LINE : 'T*' ;
SET_WORD_SPACING : 'Tw' ;
SET_HORIZONTAL_SCALING : 'Tz' ;
CURVE_TO_START : 'v' ;
SET_LINE_WIDTH : 'w' ;
CLIP : 'W' | 'W*' ;
CURVE_TO_END : 'y' ;

// The data of an inline image runs from ID to the first EI standing between white space.
INLINE_IMAGE_DATA : 'ID' WHITE_SPACE_CHAR .*? WHITE_SPACE_CHAR 'EI' ;

TRUE : 'true' ;
FALSE : 'false' ;
NULL : 'null' ;

NUMBER : [+\-]? ( DIGIT+ ( '.' DIGIT* )? | '.' DIGIT+ ) ;
NAME : '/' REGULAR_CHAR* ;
LITERAL_STRING : '(' ( ESCAPE | LITERAL_STRING | ~[()\\] )* ')' ;
HEX_STRING : '<' [0-9a-fA-F \t\r\n\f\u0000]* '>' ;

DICTIONARY_START : '<<' ;
DICTIONARY_END : '>>' ;
ARRAY_START : '[' ;
ARRAY_END : ']' ;

COMMENT : '%' ~[\r\n]* -> skip ;
WHITE_SPACE : WHITE_SPACE_CHAR+ -> skip ;

fragment DIGIT : [0-9] ;
fragment ESCAPE : '\\' . ;
fragment WHITE_SPACE_CHAR : [ \t\r\n\f\u0000] ;
fragment REGULAR_CHAR : ~[ \t\r\n\f\u0000()<>[\]{}/%] ;
