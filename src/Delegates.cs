global using GadgetHandler = System.Action<GadgetBase>;
global using GadgetCreated = System.Action<GadgetBase>;
global using ResCallback = PLServer.DefaultCallHandlerType;
using System;
using System.Collections;
using UnityEngine;

// Callable types of the game: one name declared, and the names that stand for the same type point at it.

public delegate void SceneEventHandler();
public delegate void CircleMenuHandler(gCircleMenu menu);
public delegate void DialogHandler(gDialog2btn dialog);
public delegate void WWWDataHandler(WWWData www, Exception e);
public delegate IEnumerator RequestHandler(RequestBase req, PLServer.DefaultCallHandlerType handler);
public delegate void ReqCallback(RequestBase req);
public delegate YieldInstruction ReqRetryCallback();
public delegate IEnumerator PurchaseCallback(bool success, NisekoiRequestBase request);
