/*
 * Turns script function and variable calls into SQL text for the database kind stored under the
 * "DATABASE_KIND" key of the interpretation variables hashtable. Each method follows the same
 * path: check that the hashtable exists and holds the key, unbox the kind, and switch to a branch
 * for SQL Server or Microsoft Access that joins its string arguments into one fragment. A missing
 * hashtable or key does not throw; it returns the text "<DatabaseProvider_Missing>". Any other
 * kind returns "<DatabaseProvider_Unknown>", except in Var_SqlTrue. No state is kept between
 * calls, but the table and field methods prepend the parent script word's VariableValue, so their
 * output depends on what that parent already holds.
 */
namespace cor_bizLibDatabase_blb.script
{
	using System;
	using raldelio.data.context;
	using raldelio.data.database;
	using raldelio.system.script;
	using System.Collections;

	/// <summary>
	/// The class holds only static methods. Each takes the same first three parameters, a
	/// DataContext, the interpretation variables hashtable and the calling DynamicScriptWord, then
	/// the script arguments, and returns the SQL text as a string.
	/// </summary>
	public class ScriptDefinition_database : ScriptDefinition
	{
		/// <summary>
		/// Wraps one expression in a negation; for example, aValue1 "(A=1)" gives "NOT ((A=1))".
		/// The operand is inserted verbatim, and both handled kinds produce the same text.
		/// </summary>
		static public string Fun_SqlNot(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aValue1)
		{
			// Every method starts from an empty accumulator and appends to it, so each path adds
			// exactly one fragment or one marker to the result.
			string tStringTotal = "";

			// A null hashtable is handled like one without the key: no exception is thrown and the
			// missing marker is returned.
			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					// The stored object is unboxed here, so anything that cannot be unboxed as a
					// DatabaseKind throws InvalidCastException rather than producing a marker.
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"NOT (" + aValue1 + ")";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"NOT (" + aValue1 + ")";
								break;
							}
						// Any kind other than the two handled ones ends here, and the marker is
						// returned as ordinary text, not as an error.
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				// This else and the one inside write the same marker, so a caller cannot tell a
				// null hashtable from one that lacks the key.
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Joins the conditions with OR inside one pair of parentheses; {"A=1","B=2"} gives "(A=1
		/// OR B=2)", and an empty array gives "()". someStrings must not be null, because both
		/// branches enumerate it.
		/// </summary>
		static public string Fun_SqlOr(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string[] someStrings)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"(";

								foreach (string tString in someStrings)
								{
									// The first element is detected by the accumulator still
									// equalling "(", not by its position. With {"", "B=2"}, the
									// empty first string leaves the accumulator at "(", so "B=2"
									// is appended without a separator, giving "(B=2)".
									tStringTotal = tStringTotal + ((tStringTotal == @"(") ? tString : @" OR " + tString);
								}

								tStringTotal = tStringTotal + @")";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"(";

								for (int tIndex = 0; tIndex < someStrings.Length; tIndex += 1)
								{
									// The Access branch builds the same text with an index loop
									// instead of foreach, so its output matches the SQL Server
									// branch for the same input.
									tStringTotal = tStringTotal + ((tStringTotal == @"(") ? someStrings[tIndex] : @" OR " + someStrings[tIndex]);
								}

								tStringTotal = tStringTotal + @")";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Same construction as Fun_SqlOr with " AND " between the elements; {"A=1","B=2","C=3"}
		/// gives "(A=1 AND B=2 AND C=3)".
		/// </summary>
		static public string Fun_SqlAnd(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string[] someStrings)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"(";

								foreach (string tString in someStrings)
								{
									// As in Fun_SqlOr, where the separator goes depends on the
									// accumulator's text, so empty leading elements are absorbed
									// without an " AND ".
									tStringTotal = tStringTotal + ((tStringTotal == @"(") ? tString : @" AND " + tString);
								}

								tStringTotal = tStringTotal + @")";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"(";

								for (int tIndex = 0; tIndex < someStrings.Length; tIndex += 1)
								{
									tStringTotal = tStringTotal + ((tStringTotal == @"(") ? someStrings[tIndex] : @" AND " + someStrings[tIndex]);
								}

								tStringTotal = tStringTotal + @")";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Same construction with " XOR " between the elements; {"A","B"} gives "(A XOR B)" for
		/// both handled kinds.
		/// </summary>
		static public string Fun_SqlXor(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string[] someStrings)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"(";

								foreach (string tString in someStrings)
								{
									// Separator placement again relies on the accumulator still
									// being exactly "(" before the first non-empty element.
									tStringTotal = tStringTotal + ((tStringTotal == @"(") ? tString : @" XOR " + tString);
								}

								tStringTotal = tStringTotal + @")";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"(";

								for (int tIndex = 0; tIndex < someStrings.Length; tIndex += 1)
								{
									tStringTotal = tStringTotal + ((tStringTotal == @"(") ? someStrings[tIndex] : @" XOR " + someStrings[tIndex]);
								}

								tStringTotal = tStringTotal + @")";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Builds "(aValue1 LIKE aValue2)" with both operands inserted verbatim, so no quoting or
		/// escaping happens here; Name and 'A%' give "(Name LIKE 'A%')".
		/// </summary>
		static public string Fun_SqlLike(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aValue1, string aValue2)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"(" + aValue1 + @" LIKE " + aValue2 + @")";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"(" + aValue1 + @" LIKE " + aValue2 + @")";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Emits a three-argument REPLACE call with the arguments in the order given, separated by
		/// ", "; Name, 'a' and 'b' give "REPLACE (Name, 'a', 'b')".
		/// </summary>
		static public string Fun_SqlReplace(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aValue1, string aValue2, string aValue3)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"REPLACE (" + aValue1 + @", " + aValue2 + @", " + aValue3 + @")";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"REPLACE (" + aValue1 + @", " + aValue2 + @", " + aValue3 + @")";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Builds "(aValue1=aValue2)" after mapping an operand of "%NULL()" to the keyword NULL;
		/// Status and %NULL() give "(Status=NULL)". aValue1 and aValue2 must not be null, because
		/// ToUpper is called on both before any other check.
		/// </summary>
		static public string Fun_SqlEqual(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aValue1, string aValue2)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								// The match is made against the upper-cased copy, so "%null()" and
								// "%Null()" are caught too. Any other text, including "%NULL()"
								// with surrounding spaces, is kept as given.
								if (aValue1.ToUpper() == @"%NULL()")
								{
									aValue1 = @"NULL";
								}

								if (aValue2.ToUpper() == @"%NULL()")
								{
									aValue2 = @"NULL";
								}

								tStringTotal = tStringTotal + @"(" + aValue1 + @"=" + aValue2 + @")";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								if (aValue1.ToUpper() == @"%NULL()")
								{
									aValue1 = @"NULL";
								}

								if (aValue2.ToUpper() == @"%NULL()")
								{
									aValue2 = @"NULL";
								}

								// For Access only, an operand that is not wrapped in single quotes
								// at both ends has every "--" replaced by a space, so Qty--1
								// becomes Qty 1. A quoted literal such as 'a--b' is left alone,
								// and a lone "'" counts as quoted because it both starts and ends
								// with the quote.
								if (!(aValue1.StartsWith(@"'") && aValue1.EndsWith(@"'")))
								{
									aValue1 = aValue1.Replace(@"--", @" ");
								}

								if (!(aValue2.StartsWith(@"'") && aValue2.EndsWith(@"'")))
								{
									aValue2 = aValue2.Replace(@"--", @" ");
								}

								// By this point each operand has already been through the NULL
								// mapping and the "--" replacement, in that order. An operand
								// equal to "%NULL()" has become NULL and has no "--" left to
								// replace.
								tStringTotal = tStringTotal + @"(" + aValue1 + @"=" + aValue2 + @")";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Same as Fun_SqlEqual but with "&lt;&gt;" as the operator, and neither branch replaces
		/// "--"; Status and %NULL() give "(Status&lt;&gt;NULL)". Null operands throw at ToUpper.
		/// </summary>
		static public string Fun_SqlNotEqual(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aValue1, string aValue2)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								if (aValue1.ToUpper() == @"%NULL()")
								{
									aValue1 = @"NULL";
								}

								if (aValue2.ToUpper() == @"%NULL()")
								{
									aValue2 = @"NULL";
								}

								// The operands are not trimmed or quoted, so Code and 'X' give
								// "(Code<>'X')" exactly as passed.
								tStringTotal = tStringTotal + @"(" + aValue1 + @"<>" + aValue2 + @")";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								if (aValue1.ToUpper() == @"%NULL()")
								{
									aValue1 = @"NULL";
								}

								if (aValue2.ToUpper() == @"%NULL()")
								{
									aValue2 = @"NULL";
								}

								tStringTotal = tStringTotal + @"(" + aValue1 + @"<>" + aValue2 + @")";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Applies the same "%NULL()" mapping, then builds "(aValue1&gt;aValue2)"; Qty and 5 give
		/// "(Qty&gt;5)". Both branches produce identical text.
		/// </summary>
		static public string Fun_SqlGreater(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aValue1, string aValue2)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								if (aValue1.ToUpper() == @"%NULL()")
								{
									aValue1 = @"NULL";
								}

								if (aValue2.ToUpper() == @"%NULL()")
								{
									aValue2 = @"NULL";
								}

								tStringTotal = tStringTotal + @"(" + aValue1 + @">" + aValue2 + @")";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								if (aValue1.ToUpper() == @"%NULL()")
								{
									aValue1 = @"NULL";
								}

								if (aValue2.ToUpper() == @"%NULL()")
								{
									aValue2 = @"NULL";
								}

								tStringTotal = tStringTotal + @"(" + aValue1 + @">" + aValue2 + @")";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Mirror of Fun_SqlGreater with "&lt;"; Qty and 5 give "(Qty&lt;5)", and null operands
		/// throw at ToUpper.
		/// </summary>
		static public string Fun_SqlLess(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aValue1, string aValue2)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								if (aValue1.ToUpper() == @"%NULL()")
								{
									aValue1 = @"NULL";
								}

								if (aValue2.ToUpper() == @"%NULL()")
								{
									aValue2 = @"NULL";
								}

								tStringTotal = tStringTotal + @"(" + aValue1 + @"<" + aValue2 + @")";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								if (aValue1.ToUpper() == @"%NULL()")
								{
									aValue1 = @"NULL";
								}

								if (aValue2.ToUpper() == @"%NULL()")
								{
									aValue2 = @"NULL";
								}

								tStringTotal = tStringTotal + @"(" + aValue1 + @"<" + aValue2 + @")";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Turns script text into a single-quoted SQL literal. The argument first goes through
		/// StringParser.GetValueFromText, and each embedded single quote in the result is then
		/// escaped in a way chosen by the database kind.
		/// </summary>
		static public string Fun_SqlText(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aValue1)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								// SQL Server doubles each single quote, so a converted value of
								// O'Brien becomes 'O''Brien'.
								tStringTotal = tStringTotal + @"'" + StringParser.GetValueFromText(aValue1).Replace("'", "''") + @"'";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"'" + StringParser.GetValueFromText(aValue1).Replace("'", "\\'") + @"'";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Builds "(aValue1 IS NULL)" with the operand verbatim; Name gives "(Name IS NULL)" for
		/// both handled kinds.
		/// </summary>
		static public string Fun_SqlIsNull(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aValue1)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"(" + aValue1 + @" IS NULL)";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"(" + aValue1 + @" IS NULL)";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// On SQL Server this builds a searched CASE; condition X=1 with values 'a' and 'b' gives
		/// "CASE WHEN (X=1) THEN 'a' ELSE 'b' END". The condition and both values are inserted
		/// verbatim, so each must already be valid SQL text.
		/// </summary>
		static public string Fun_SqlIf(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aCondition, string aValue1, string aValue2)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"CASE WHEN (" + aCondition + @") THEN " + aValue1 + @" ELSE " + aValue2 + @" END";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"(" + aValue1 + @" IS NULL)";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Joins the elements with " + " and adds no parentheses; {"A","'-'","B"} gives "A + '-' +
		/// B", and an empty array gives an empty string.
		/// </summary>
		static public string Fun_SqlConcatenate(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string[] someStrings)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								foreach (string tString in someStrings)
								{
									// The first element is detected by an empty accumulator, so
									// empty leading elements add nothing and cause no separator:
									// {"", "A"} gives "A".
									tStringTotal = tStringTotal + ((tStringTotal == @"") ? tString : @" + " + tString);
								}

								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								for (int tIndex = 0; tIndex < someStrings.Length; tIndex += 1)
								{
									tStringTotal = tStringTotal + ((tStringTotal == @"") ? someStrings[tIndex] : @" + " + someStrings[tIndex]);
								}

								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Wraps the operand in a CONVERT to NVARCHAR; Qty gives "CONVERT(NVARCHAR,Qty)". Both
		/// handled kinds emit this same text.
		/// </summary>
		static public string Fun_SqlConvertToText(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aValue1)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"CONVERT(NVARCHAR," + aValue1 + @")";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"CONVERT(NVARCHAR," + aValue1 + @")";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Takes no script arguments and returns the bare keyword NULL for either handled kind, or
		/// one of the markers when the kind is missing or unknown.
		/// </summary>
		static public string Fun_SqlNull(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"NULL";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"NULL";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Builds an aggregate call whose arguments each pass through StringParser.GetValueFromText
		/// and are joined by "," with no space. If the converted values are x and y, the result is
		/// "COUNT(x,y)"; an empty array gives "COUNT()". Unlike the boolean joins, the elements are
		/// converted rather than inserted verbatim.
		/// </summary>
		static public string Fun_SqlCount(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string[] someStrings)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"COUNT(";

								foreach (string tString in someStrings)
								{
									// The first-argument test compares against "COUNT(", so this
									// literal and the prefix appended just above must stay
									// identical or every argument will get a leading comma.
									tStringTotal = tStringTotal + ((tStringTotal == @"COUNT(") ? @StringParser.GetValueFromText(tString) : @"," + @StringParser.GetValueFromText(tString));
								}

								tStringTotal = tStringTotal + @")";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"COUNT(";

								for (int tIndex = 0; tIndex < someStrings.Length; tIndex += 1)
								{
									tStringTotal = tStringTotal + ((tStringTotal == @"COUNT(") ? StringParser.GetValueFromText(someStrings[tIndex]) : @"," + StringParser.GetValueFromText(someStrings[tIndex]));
								}

								tStringTotal = tStringTotal + @")";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Same construction as Fun_SqlCount with SUM as the function name; converted values Qty
		/// and Price give "SUM(Qty,Price)".
		/// </summary>
		static public string Fun_SqlSum(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string[] someStrings)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"SUM(";

								foreach (string tString in someStrings)
								{
									// The separator test compares against "SUM(", which must match
									// the prefix appended at the start of this branch.
									tStringTotal = tStringTotal + ((tStringTotal == @"SUM(") ? StringParser.GetValueFromText(tString) : @"," + StringParser.GetValueFromText(tString));
								}

								tStringTotal = tStringTotal + @")";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"SUM(";

								for (int tIndex = 0; tIndex < someStrings.Length; tIndex += 1)
								{
									tStringTotal = tStringTotal + ((tStringTotal == @"SUM(") ? StringParser.GetValueFromText(someStrings[tIndex]) : @"," + StringParser.GetValueFromText(someStrings[tIndex]));
								}

								tStringTotal = tStringTotal + @")";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Same construction with AVG; a single converted value Price gives "AVG(Price)", and an
		/// empty array gives "AVG()".
		/// </summary>
		static public string Fun_SqlAverage(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string[] someStrings)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"AVG(";

								foreach (string tString in someStrings)
								{
									// As in the other aggregates, an element that converts to an
									// empty string leaves the accumulator at "AVG(", so the next
									// element gets no comma before it.
									tStringTotal = tStringTotal + ((tStringTotal == @"AVG(") ? StringParser.GetValueFromText(tString) : @"," + StringParser.GetValueFromText(tString));
								}

								tStringTotal = tStringTotal + @")";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"AVG(";

								for (int tIndex = 0; tIndex < someStrings.Length; tIndex += 1)
								{
									tStringTotal = tStringTotal + ((tStringTotal == @"AVG(") ? StringParser.GetValueFromText(someStrings[tIndex]) : @"," + StringParser.GetValueFromText(someStrings[tIndex]));
								}

								tStringTotal = tStringTotal + @")";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Emits the text GETDATE() for both handled kinds and reads no arguments; the kind only
		/// decides between this text and the markers.
		/// </summary>
		static public string Fun_SqlGetCurrentDate(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"GETDATE()";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"GETDATE()";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// This is where the two kinds differ: SQL Server gets NEWID(), while Access gets RANDOM().
		/// Neither call takes arguments.
		/// </summary>
		static public string Fun_SqlRandom(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"NEWID()";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"RANDOM()";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Emits the literal 1 as the SQL true value. Unlike the other methods, an unrecognized
		/// kind also gives "1" instead of "&lt;DatabaseProvider_Unknown&gt;", while a missing
		/// hashtable or key still gives the missing marker.
		/// </summary>
		static public string Var_SqlTrue(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								tStringTotal = tStringTotal + @"1";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								tStringTotal = tStringTotal + @"1";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"1";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Resolves a database name into a quoted identifier. The argument is converted by
		/// StringParser.GetValueFromText before the kind is checked, so that call runs even when
		/// the result turns out to be a marker.
		/// </summary>
		static public string Var_SqlDatabase(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aValue1)
		{
			aValue1 = StringParser.GetValueFromText(aValue1);

			String tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								if (aDataContext != null)
								{
									// The data context's "DatabaseNames" system element is cast to
									// Hashtable, so it must be a Hashtable or null. It is looked
									// up with the upper-cased name as the key.
									Hashtable tDatabaseNames = (Hashtable)aDataContext.GetSystemElement(@"DatabaseNames");

									// Worked case: the argument sales becomes the key SALES. If
									// the table maps it to Sales_Db, the result is "[Sales_Db]",
									// with the mapped value inserted as stored and not
									// upper-cased.
									if (tDatabaseNames != null && tDatabaseNames.Contains(aValue1.ToUpper()))
									{
										tStringTotal = tStringTotal + @"[" + tDatabaseNames[aValue1.ToUpper()] + @"]";
									}
									else
									{
										// With no mapping, or a null table here, or a null data
										// context in the else below, the upper-cased name itself
										// is bracketed, so sales gives "[SALES]".
										tStringTotal = tStringTotal + @"[" + aValue1.ToUpper() + @"]";
									}
								}
								else
								{
									tStringTotal = tStringTotal + @"[" + aValue1.ToUpper() + @"]";
								}

								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								// Access does not consult the name table. It wraps the upper-cased
								// name in double quotes, so sales gives SALES inside double
								// quotes.
								tStringTotal = tStringTotal + @"""" + aValue1.ToUpper() + @"""";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Qualifies a table name with the parent script word's value, putting ".dbo." between them
		/// on SQL Server. With parent value [SALES] and argument Orders, the result is
		/// "[SALES].dbo.[Orders]"; with no parent it is just "[Orders]". The table name is not
		/// upper-cased here.
		/// </summary>
		static public string Var_SqlDatabase_SqlTable(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aValue1)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								// aScriptWord must not be null.
								if (aScriptWord.ParentScriptWord != null)
								{
									// VariableValue is concatenated as it is, so any quoting of
									// the parent part has to be present in that value already;
									// nothing here adds or checks it.
									tStringTotal = tStringTotal + aScriptWord.ParentScriptWord.VariableValue + @".dbo.";
								}

								tStringTotal = tStringTotal + @"[" + StringParser.GetValueFromText(aValue1) + @"]";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								if (aScriptWord.ParentScriptWord != null)
								{
									tStringTotal = tStringTotal + aScriptWord.ParentScriptWord.VariableValue + @".";
								}

								// Access uses a plain "." and double quotes instead of brackets,
								// so a parent value of "SALES" in double quotes with argument
								// Orders gives "SALES"."Orders".
								tStringTotal = tStringTotal + @"""" + StringParser.GetValueFromText(aValue1) + @"""";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}

		/// <summary>
		/// Qualifies a field name with the parent's value using a plain "." for both kinds; parent
		/// value [SALES].dbo.[Orders] and argument Id give "[SALES].dbo.[Orders].[Id]". aScriptWord
		/// must not be null here either, since both branches read its ParentScriptWord.
		/// </summary>
		static public string Var_SqlDatabase_SqlTable_SqlField(DataContext aDataContext, System.Collections.Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aValue1)
		{
			string tStringTotal = "";

			if (someInterpretationVariables != null)
			{
				if (someInterpretationVariables.ContainsKey("DATABASE_KIND"))
				{
					DatabaseKind databaseKind = (DatabaseKind)someInterpretationVariables["DATABASE_KIND"];

					switch (databaseKind)
					{
						case DatabaseKind.MSSqlServer:
							{
								if (aScriptWord.ParentScriptWord != null)
								{
									tStringTotal = tStringTotal + aScriptWord.ParentScriptWord.VariableValue + @".";
								}

								// The field name is bracketed after conversion but not
								// upper-cased, so its case is kept exactly as
								// StringParser.GetValueFromText returns it.
								tStringTotal = tStringTotal + @"[" + StringParser.GetValueFromText(aValue1) + @"]";
								break;
							}
						case DatabaseKind.MicrosoftAccess:
							{
								if (aScriptWord.ParentScriptWord != null)
								{
									tStringTotal = tStringTotal + aScriptWord.ParentScriptWord.VariableValue + @".";
								}

								// Access wraps the field in double quotes, giving "Orders"."Id"
								// when the parent holds "Orders" in double quotes.
								tStringTotal = tStringTotal + @"""" + StringParser.GetValueFromText(aValue1) + @"""";
								break;
							}
						default:
							{
								tStringTotal = tStringTotal + @"<DatabaseProvider_Unknown>";
								break;
							}
					}
				}
				else
				{
					tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
				}
			}
			else
			{
				tStringTotal = tStringTotal + @"<DatabaseProvider_Missing>";
			}

			return (tStringTotal);
		}
	}
}
