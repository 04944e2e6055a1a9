/*
 * Serializable holder of one ExpandConstraintDirection setting for each of the x, y and z axes.
 */
using System;

[System.Serializable]
public class ExpandConstraints {
	public ExpandConstraintDirection x;
	public ExpandConstraintDirection y;
	public ExpandConstraintDirection z;
}
