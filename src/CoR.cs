/*
 * A coroutine factory: a method that returns the enumerator to run. States that are not
 * MonoBehaviours hand one to FacebookOrganizer.StartCoR, which starts it on its own object.
 */
using System.Collections;

public delegate IEnumerator CoR();
