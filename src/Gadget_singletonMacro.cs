/*
 * Expands a `gadget_singleton "SceneName", SomeType` macro use into static helper members for the
 * type where the macro appears. ExpandGeneratorImpl hands back an ExpansionGenerator, and each
 * enumeration of it creates a fresh ExpansionEnumerator whose MoveNext walks a numbered state
 * machine. The first step checks the macro's shape and keeps the scene name and the target type in
 * enumerator fields. Each later step yields one generated member that reads them: a scene-name
 * constant, two ShowGadget overloads, two HideGadget overloads, GetInstance, two boolean
 * properties and a GetGadgetName override. The generated members call each other by name and reach
 * a GadgetManager singleton, keyed by the scene-name field.
 */
using System;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Compiler;
using Boo.Lang.Compiler.Ast;
using Boo.Lang.PatternMatching;

/// <summary>
/// Macro class that Boo invokes for `gadget_singleton`; it does not build members itself but
/// returns a lazy generator, so all validation and node building happen only when the compiler
/// enumerates the result.
/// </summary>
[System.Serializable]
public sealed class Gadget_singletonMacro : Boo.Lang.Compiler.LexicalInfoPreservingGeneratorMacro
{
	/// <summary>
	/// Set by the enumerator to the macro statement being expanded; it lives on the macro instance,
	/// so each expansion overwrites the value left by the one before.
	/// </summary>
	MacroStatement __macro;
	
	/// <summary>
	/// Parameterless constructor leaves the compiler context to the base class and does no checks.
	/// </summary>
	public Gadget_singletonMacro()
	{
	}
	
	/// <summary>
	/// Context-taking constructor rejects a null context with ArgumentNullException.
	/// </summary>
	public Gadget_singletonMacro(Boo.Lang.Compiler.CompilerContext context) : base(context)
	{
		if (null == context) throw new ArgumentNullException("context");
	}
	
	/// <summary>
	/// Returns the generator without running anything; a malformed macro use is only reported once
	/// the compiler starts enumerating the returned sequence.
	/// </summary>
	protected override System.Collections.Generic.IEnumerable<Node> ExpandGeneratorImpl(Boo.Lang.Compiler.Ast.MacroStatement gadget_singleton)
	{
		return new Gadget_singletonMacro.ExpansionGenerator(gadget_singleton, this);
	}
	
	/// <summary>
	/// The single-statement expansion path is not supported here: any call ends in
	/// NotImplementedException, so this macro can only be expanded through the generator path
	/// above.
	/// </summary>
	protected override Statement ExpandImpl(MacroStatement gadget_singleton)
	{
		throw new NotImplementedException("Boo installed version is older than the new macro syntax 'gadget_singleton' is using. Read BOO-1077 for more info.");
	}
	
	/// <summary>
	/// Enumerable wrapper that holds the macro statement and owning macro until the compiler asks
	/// for an enumerator.
	/// </summary>
	[System.Serializable]
	internal sealed class ExpansionGenerator : GenericGenerator<Node>
	{
		/// <summary>
		/// The macro use to expand; passed on unchanged to every enumerator created.
		/// </summary>
		internal Boo.Lang.Compiler.Ast.MacroStatement gadget_singleton;
		
		/// <summary>
		/// Owning macro instance, passed on so the enumerator can record the current macro
		/// statement on it.
		/// </summary>
		internal Gadget_singletonMacro self_;
		
		/// <summary>
		/// Only stores both references; a null macro statement is not rejected here but in the
		/// enumerator's first step.
		/// </summary>
		public ExpansionGenerator(Boo.Lang.Compiler.Ast.MacroStatement gadget_singleton, Gadget_singletonMacro self_)
		{
			this.gadget_singleton = gadget_singleton;
			this.self_ = self_;
		}
		
		/// <summary>
		/// Each call builds a new enumerator starting in state 0, so enumerating twice repeats the
		/// shape check and yields a second, separate set of member nodes.
		/// </summary>
		public override IEnumerator<Node> GetEnumerator()
		{
			return new Gadget_singletonMacro.ExpansionGenerator.ExpansionEnumerator(gadget_singleton, self_);
		}
		
		/// <summary>
		/// Hand-written iterator: the inherited _state field selects which member to build next,
		/// and Yield stores the node as Current and the next state to resume from.
		/// </summary>
		[System.Serializable]
		internal sealed class ExpansionEnumerator : GenericGeneratorEnumerator<Node>, System.Collections.IEnumerator
		{
			/// <summary>
			/// Macro statement read only in state 0, where its arguments are checked and taken
			/// apart.
			/// </summary>
			internal Boo.Lang.Compiler.Ast.MacroStatement gadget_singleton;
			
			/// <summary>
			/// Owner whose macro field is updated in state 0.
			/// </summary>
			internal Gadget_singletonMacro self_;
			
			/// <summary>
			/// Scene name taken from the first macro argument; it becomes the initializer of the
			/// generated GADGET_SCENE_NAME field.
			/// </summary>
			internal string sceneName;
			
			/// <summary>
			/// Type named by the second macro argument; later states use it as a return type, a
			/// callback parameter type and a try-cast target, so it must be set in state 0 before
			/// any of them run.
			/// </summary>
			internal Boo.Lang.Compiler.Ast.SimpleTypeReference gadgetType;
			
			/// <summary>
			/// Stores references only; all work is deferred to MoveNext.
			/// </summary>
			public ExpansionEnumerator(Boo.Lang.Compiler.Ast.MacroStatement gadget_singleton, Gadget_singletonMacro self_)
			{
				this.gadget_singleton = gadget_singleton;
				this.self_ = self_;
			}
			
			/// <summary>
			/// Each call returns true with one new member in Current, or false once all nine
			/// members have been produced.
			/// </summary>
			public override bool MoveNext()
			{
				// States run 0, 2, 3 up to 9 in a fixed chain, each one yielding a member and
				// naming the next state; 10 finishes and any other value ends the sequence.
				switch (_state)
				{
					case 0:
					{
						// A null macro statement fails here on the first MoveNext, not when the
						// generator was created.
						if (null == gadget_singleton) throw new System.ArgumentNullException("gadget_singleton");
						// Records the statement on the owning macro before the shape check, so it
						// is set even when the match below throws.
						self_.__macro = gadget_singleton;
						Boo.Lang.Compiler.Ast.MacroStatement node = gadget_singleton;
						// The use must be named gadget_singleton and have exactly two arguments, a
						// string literal then a plain name; for example `gadget_singleton "Shop",
						// ShopGadget` passes, while a missing argument, a third one or a quoted
						// type name all throw.
						if (!("gadget_singleton".Equals(node.Name) && 2 == node.Arguments.Count && node.Arguments[0] is Boo.Lang.Compiler.Ast.StringLiteralExpression && node.Arguments[1] is Boo.Lang.Compiler.Ast.ReferenceExpression))
						{
							// Reports the failure as a pattern-match error whose text includes the
							// offending macro node.
							throw new Boo.Lang.PatternMatching.MatchError(new System.Text.StringBuilder("`gadget_singleton` failed to match `").Append(((object)node)).Append("`").ToString());
						}
						
						// For the example above this takes "Shop" as the scene name.
						sceneName = ((Boo.Lang.Compiler.Ast.StringLiteralExpression)node.Arguments[0]).Value;
						// Built fresh from the name only, so for the example it refers to
						// ShopGadget as written, left for the compiler to resolve in the using
						// type's scope.
						gadgetType = new Boo.Lang.Compiler.Ast.SimpleTypeReference();
						gadgetType.Name = ((Boo.Lang.Compiler.Ast.ReferenceExpression)node.Arguments[1]).Name;
						// First member: a public static final GADGET_SCENE_NAME field initialized
						// with the scene name lifted back into a string literal; all later members
						// look up the scene by this name rather than by the literal.
						return Yield(2, new Boo.Lang.Compiler.Ast.Field(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
						{
							Modifiers = (Boo.Lang.Compiler.Ast.TypeMemberModifiers.Public | Boo.Lang.Compiler.Ast.TypeMemberModifiers.Static | Boo.Lang.Compiler.Ast.TypeMemberModifiers.Final),
							Name = "GADGET_SCENE_NAME",
							Initializer = Boo.Lang.Compiler.Ast.Expression.Lift(sceneName),
							IsVolatile = false,
						});
					}
					
					// Builds a parameterless ShowGadget: it fetches the current instance and, if
					// none exists, asks GadgetManager to create the scene with a callback that
					// shows the gadget it receives; otherwise it shows the existing one.
					case 2:
					{
						return Yield(3, new Boo.Lang.Compiler.Ast.Method(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
						{
							Modifiers = (Boo.Lang.Compiler.Ast.TypeMemberModifiers.Public | Boo.Lang.Compiler.Ast.TypeMemberModifiers.Static),
							Name = "ShowGadget",
							Body = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
							{
								Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.BinaryExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
									{
										Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign,
										Left = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Name = "gadget",
										},
										Right = new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												Name = "GetInstance",
											},
										},
									}), Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.IfStatement(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
									{
										Condition = new Boo.Lang.Compiler.Ast.BinaryExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Equality,
											Left = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												Name = "gadget",
											},
											Right = new Boo.Lang.Compiler.Ast.NullLiteralExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty),
										},
										TrueBlock = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.DeclarationStatement(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
												{
													Declaration = new Boo.Lang.Compiler.Ast.Declaration(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														Name = "cb",
													},
													Initializer = new Boo.Lang.Compiler.Ast.BlockExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														Parameters = Boo.Lang.Compiler.Ast.ParameterDeclarationCollection.FromArray(false, new Boo.Lang.Compiler.Ast.ParameterDeclaration[]{new Boo.Lang.Compiler.Ast.ParameterDeclaration(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
															{
																// The callback's own parameter reuses the name
																// gadget and is typed GadgetBase, so inside the
																// closure gadget means the object passed in by the
																// manager, not the outer local.
																Name = "gadget",
																Type = new Boo.Lang.Compiler.Ast.SimpleTypeReference(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																{
																	IsPointer = false,
																	Name = "GadgetBase",
																},
															}}),
														Body = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																{
																	Target = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																	{
																		Name = "Show",
																		Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																		{
																			Name = "gadget",
																		},
																	},
																})}),
														},
													},
												}), Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
												{
													Target = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														Name = "CreateGadget",
														Target = new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															Target = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
															{
																Name = "GetInstance",
																Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																{
																	Name = "GadgetManager",
																},
															},
														},
													},
													Arguments = Boo.Lang.Compiler.Ast.ExpressionCollection.FromArray(new Boo.Lang.Compiler.Ast.Expression[]{new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															// Passes the scene-name field and the cb closure, so
															// the creation request and the later callback refer
															// to the same scene.
															Name = "GADGET_SCENE_NAME",
														}, new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															Name = "cb",
														}}),
												})}),
										},
										FalseBlock = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
												{
													Target = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														Name = "Show",
														Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															Name = "gadget",
														},
													},
												})}),
										},
									})}),
							},
						});
					}
					
					// Builds a ShowGadget overload taking an initcb callback; it follows the same
					// create-or-show path as the parameterless one but runs initcb on the gadget
					// before each Show call.
					case 3:
					{
						return Yield(4, new Boo.Lang.Compiler.Ast.Method(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
						{
							Modifiers = (Boo.Lang.Compiler.Ast.TypeMemberModifiers.Public | Boo.Lang.Compiler.Ast.TypeMemberModifiers.Static),
							Name = "ShowGadget",
							Parameters = Boo.Lang.Compiler.Ast.ParameterDeclarationCollection.FromArray(false, new Boo.Lang.Compiler.Ast.ParameterDeclaration[]{new Boo.Lang.Compiler.Ast.ParameterDeclaration(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
								{
									// initcb is declared as a callable that takes one argument of
									// the macro's target type, so callers get the gadget already
									// typed as that type.
									Name = "initcb",
									Type = new Boo.Lang.Compiler.Ast.CallableTypeReference(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
									{
										IsPointer = false,
										Parameters = Boo.Lang.Compiler.Ast.ParameterDeclarationCollection.FromArray(false, new Boo.Lang.Compiler.Ast.ParameterDeclaration[]{new Boo.Lang.Compiler.Ast.ParameterDeclaration(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												// arg0 is the callable's single parameter; its type
												// is the target type from the second macro argument.
												Name = "arg0",
												Type = Boo.Lang.Compiler.Ast.TypeReference.Lift(gadgetType),
											}}),
									},
								}}),
							Body = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
							{
								Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.BinaryExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
									{
										Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign,
										Left = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Name = "gadget",
										},
										Right = new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												Name = "GetInstance",
											},
										},
									}), Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.IfStatement(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
									{
										Condition = new Boo.Lang.Compiler.Ast.BinaryExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Equality,
											Left = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												Name = "gadget",
											},
											Right = new Boo.Lang.Compiler.Ast.NullLiteralExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty),
										},
										TrueBlock = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.DeclarationStatement(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
												{
													Declaration = new Boo.Lang.Compiler.Ast.Declaration(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														Name = "cb",
													},
													Initializer = new Boo.Lang.Compiler.Ast.BlockExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														Parameters = Boo.Lang.Compiler.Ast.ParameterDeclarationCollection.FromArray(false, new Boo.Lang.Compiler.Ast.ParameterDeclaration[]{new Boo.Lang.Compiler.Ast.ParameterDeclaration(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
															{
																// As in the parameterless overload, this GadgetBase
																// parameter shadows the outer gadget inside the
																// closure.
																Name = "gadget",
																Type = new Boo.Lang.Compiler.Ast.SimpleTypeReference(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																{
																	IsPointer = false,
																	Name = "GadgetBase",
																},
															}}),
														Body = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																{
																	Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																	{
																		Name = "initcb",
																	},
																	Arguments = Boo.Lang.Compiler.Ast.ExpressionCollection.FromArray(new Boo.Lang.Compiler.Ast.Expression[]{new Boo.Lang.Compiler.Ast.TryCastExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																		{
																			// Try-casts the GadgetBase from the manager to the
																			// target type before handing it to initcb; if the
																			// object is not of that type the cast gives null,
																			// and initcb receives null while Show still runs on
																			// the uncast object.
																			Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																			{
																				Name = "gadget",
																			},
																			Type = Boo.Lang.Compiler.Ast.TypeReference.Lift(gadgetType),
																		}}),
																}), Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																{
																	Target = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																	{
																		Name = "Show",
																		Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																		{
																			Name = "gadget",
																		},
																	},
																})}),
														},
													},
												}), Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
												{
													Target = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														Name = "CreateGadget",
														Target = new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															Target = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
															{
																Name = "GetInstance",
																Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																{
																	Name = "GadgetManager",
																},
															},
														},
													},
													Arguments = Boo.Lang.Compiler.Ast.ExpressionCollection.FromArray(new Boo.Lang.Compiler.Ast.Expression[]{new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															// Same scene-name and callback arguments as the
															// parameterless overload, so both overloads go
															// through one creation path.
															Name = "GADGET_SCENE_NAME",
														}, new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															Name = "cb",
														}}),
												})}),
										},
										FalseBlock = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
												{
													Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														Name = "initcb",
													},
													Arguments = Boo.Lang.Compiler.Ast.ExpressionCollection.FromArray(new Boo.Lang.Compiler.Ast.Expression[]{new Boo.Lang.Compiler.Ast.TryCastExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															// In the existing-gadget branch the try-cast is
															// applied to the result of GetInstance, which
															// already returns the target type.
															Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
															{
																Name = "gadget",
															},
															Type = Boo.Lang.Compiler.Ast.TypeReference.Lift(gadgetType),
														}}),
												}), Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
												{
													Target = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														Name = "Show",
														Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															Name = "gadget",
														},
													},
												})}),
										},
									})}),
							},
						});
					}
					
					// Builds HideGadget(destroy): it fetches the current instance and calls
					// Hide(destroy) on it only when it is not null, so hiding a scene that was
					// never created does nothing.
					case 4:
					{
						return Yield(5, new Boo.Lang.Compiler.Ast.Method(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
						{
							Modifiers = (Boo.Lang.Compiler.Ast.TypeMemberModifiers.Public | Boo.Lang.Compiler.Ast.TypeMemberModifiers.Static),
							Name = "HideGadget",
							Parameters = Boo.Lang.Compiler.Ast.ParameterDeclarationCollection.FromArray(false, new Boo.Lang.Compiler.Ast.ParameterDeclaration[]{new Boo.Lang.Compiler.Ast.ParameterDeclaration(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
								{
									// Typed bool and passed through to Hide unchanged.
									Name = "destroy",
									Type = new Boo.Lang.Compiler.Ast.SimpleTypeReference(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
									{
										IsPointer = false,
										Name = "bool",
									},
								}}),
							Body = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
							{
								Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.BinaryExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
									{
										Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign,
										Left = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Name = "gadget",
										},
										Right = new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												Name = "GetInstance",
											},
										},
									}), Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.IfStatement(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
									{
										Condition = new Boo.Lang.Compiler.Ast.BinaryExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Inequality,
											Left = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												Name = "gadget",
											},
											Right = new Boo.Lang.Compiler.Ast.NullLiteralExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty),
										},
										TrueBlock = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
												{
													Target = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														Name = "Hide",
														Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															Name = "gadget",
														},
													},
													Arguments = Boo.Lang.Compiler.Ast.ExpressionCollection.FromArray(new Boo.Lang.Compiler.Ast.Expression[]{new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															// Forwards the caller's flag as the only argument to
															// Hide.
															Name = "destroy",
														}}),
												})}),
										},
									})}),
							},
						});
					}
					
					// Builds a parameterless HideGadget that just calls the one-argument overload.
					case 5:
					{
						return Yield(6, new Boo.Lang.Compiler.Ast.Method(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
						{
							Modifiers = (Boo.Lang.Compiler.Ast.TypeMemberModifiers.Public | Boo.Lang.Compiler.Ast.TypeMemberModifiers.Static),
							Name = "HideGadget",
							Body = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
							{
								Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
									{
										Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Name = "HideGadget",
										},
										Arguments = Boo.Lang.Compiler.Ast.ExpressionCollection.FromArray(new Boo.Lang.Compiler.Ast.Expression[]{new Boo.Lang.Compiler.Ast.BoolLiteralExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												// Passes false, so the plain HideGadget call hands
												// false to Hide through the one-argument overload.
												Value = false,
											}}),
									})}),
							},
						});
					}
					
					// Builds GetInstance, which every other generated member calls first; its
					// return type is the macro's target type.
					case 6:
					{
						return Yield(7, new Boo.Lang.Compiler.Ast.Method(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
						{
							Modifiers = (Boo.Lang.Compiler.Ast.TypeMemberModifiers.Public | Boo.Lang.Compiler.Ast.TypeMemberModifiers.Static),
							Name = "GetInstance",
							ReturnType = Boo.Lang.Compiler.Ast.TypeReference.Lift(gadgetType),
							Body = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
							{
								Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.ReturnStatement(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
									{
										Expression = new Boo.Lang.Compiler.Ast.TryCastExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Target = new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												Target = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
												{
													Name = "GetGadgetObject",
													Target = new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														Target = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															Name = "GetInstance",
															Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
															{
																Name = "GadgetManager",
															},
														},
													},
												},
												Arguments = Boo.Lang.Compiler.Ast.ExpressionCollection.FromArray(new Boo.Lang.Compiler.Ast.Expression[]{new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														// Looks the object up by the scene-name field; the
														// try-cast around the call then returns null when no
														// object comes back or when it is not of the target
														// type.
														Name = "GADGET_SCENE_NAME",
													}}),
											},
											Type = Boo.Lang.Compiler.Ast.TypeReference.Lift(gadgetType),
										},
									})}),
							},
						});
					}
					
					// Builds a static bool property IsValidGadget whose getter forwards the
					// scene-name field to GadgetManager's own IsValidGadget and returns that
					// answer unchanged.
					case 7:
					{
						return Yield(8, new Boo.Lang.Compiler.Ast.Property(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
						{
							Modifiers = (Boo.Lang.Compiler.Ast.TypeMemberModifiers.Public | Boo.Lang.Compiler.Ast.TypeMemberModifiers.Static),
							Name = "IsValidGadget",
							Getter = new Boo.Lang.Compiler.Ast.Method(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
							{
								Name = "get",
								Body = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
								{
									Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.ReturnStatement(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Expression = new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												Target = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
												{
													Name = "IsValidGadget",
													Target = new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														Target = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															Name = "GetInstance",
															Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
															{
																Name = "GadgetManager",
															},
														},
													},
												},
												Arguments = Boo.Lang.Compiler.Ast.ExpressionCollection.FromArray(new Boo.Lang.Compiler.Ast.Expression[]{new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														// Same scene key as GetInstance, so the validity
														// check and the lookup always refer to the same
														// scene.
														Name = "GADGET_SCENE_NAME",
													}}),
											},
										})}),
								},
							},
							Type = new Boo.Lang.Compiler.Ast.SimpleTypeReference(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
							{
								IsPointer = false,
								Name = "bool",
							},
						});
					}
					
					// Builds a static bool property IsShowStableGadget: with an instance present
					// it returns IsStable and IsShow combined with a logical and; with no instance
					// it falls through to return false.
					case 8:
					{
						return Yield(9, new Boo.Lang.Compiler.Ast.Property(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
						{
							Modifiers = (Boo.Lang.Compiler.Ast.TypeMemberModifiers.Public | Boo.Lang.Compiler.Ast.TypeMemberModifiers.Static),
							Name = "IsShowStableGadget",
							Getter = new Boo.Lang.Compiler.Ast.Method(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
							{
								Name = "get",
								Body = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
								{
									Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.BinaryExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign,
											Left = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												Name = "gadget",
											},
											Right = new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
												{
													Name = "GetInstance",
												},
											},
										}), Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.IfStatement(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Condition = new Boo.Lang.Compiler.Ast.BinaryExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Inequality,
												Left = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
												{
													Name = "gadget",
												},
												Right = new Boo.Lang.Compiler.Ast.NullLiteralExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty),
											},
											TrueBlock = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.ReturnStatement(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
													{
														Expression = new Boo.Lang.Compiler.Ast.BinaryExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
														{
															Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.And,
															Left = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
															{
																Name = "IsStable",
																Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																{
																	Name = "gadget",
																},
															},
															Right = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
															{
																Name = "IsShow",
																Target = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
																{
																	Name = "gadget",
																},
															},
														},
													})}),
											},
										}), Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.ReturnStatement(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Expression = new Boo.Lang.Compiler.Ast.BoolLiteralExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
											{
												Value = false,
											},
										})}),
								},
							},
							Type = new Boo.Lang.Compiler.Ast.SimpleTypeReference(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
							{
								IsPointer = false,
								Name = "bool",
							},
						});
					}
					
					// Builds GetGadgetName with only the override modifier, so unlike the static
					// members it is an instance member; it compiles only where the using type
					// inherits an overridable GetGadgetName.
					case 9:
					{
						return Yield(10, new Boo.Lang.Compiler.Ast.Method(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
						{
							Modifiers = Boo.Lang.Compiler.Ast.TypeMemberModifiers.Override,
							Name = "GetGadgetName",
							ReturnType = new Boo.Lang.Compiler.Ast.SimpleTypeReference(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
							{
								IsPointer = false,
								Name = "string",
							},
							Body = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
							{
								Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(new Boo.Lang.Compiler.Ast.Statement[]{Boo.Lang.Compiler.Ast.Statement.Lift(new Boo.Lang.Compiler.Ast.ReturnStatement(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
									{
										Expression = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty)
										{
											Name = "GADGET_SCENE_NAME",
										},
									})}),
							},
						});
					}
					
					// Final step: YieldDefault moves to state 1, which has no case, so any later
					// MoveNext also reaches the default branch and returns false.
					case 10:
					{
						YieldDefault(1);
						return false;
					}
					
					// Reached for state 1 after completion and for any state not listed above; the
					// sequence stays ended.
					default:
					{
						return false;
					}
				}
			}
		}
	}
}
