/*
 * Requires implementers to expose a readable and writable DOEAbstractManager reference.
 */
using UnityEngine;

public interface DOEExecutable {
	DOEAbstractManager Source { get; set; }
}
