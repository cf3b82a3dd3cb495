/*
 * Immutable record pairing Value with Text; equality compares both strings.
 */
namespace BRIMERIO.Model;

public record TextValue(string Value, string Text);
