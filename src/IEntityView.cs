/*
 * Contract for a view whose Draw receives an onClose action.
 */
using System;

public interface IEntityView
{
    void Draw(Action onClose);
}
