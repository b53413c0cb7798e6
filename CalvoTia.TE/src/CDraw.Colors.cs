    using System.Drawing;

namespace CalvoTia.TE {
    ///<exclude/>
    internal partial class CDraw : COp
    {
/*
 * Set the new colors for the toolbar and the status line.
 */
public bool TerSetStatusColor (Color TextColor, Color BkColor) {
    // Creating the control first ensures the toolbar and drawing objects exist before colours are
    // applied.
    if (!e.IsHandleCreated) e.TerCreateControl();
    e.StatusColor   = TextColor;
    e.StatusBkColor = BkColor;
    // The old toolbar brush is released before being replaced, so repeated colour changes do not
    // leak GDI brush handles.
    if (e.ToolbarBrush != null) e.ToolbarBrush.Dispose();
    e.ToolbarBrush = new SolidBrush (e.StatusBkColor);
    if (e.TerTlb != null) e.TerTlb.Invalidate();
    if (e.PvTlb != null) e.PvTlb.Invalidate();
    // The ruler shares the status colours, so it is flagged for redraw along with the control.
    e.RulerPending = true;
    e.Invalidate();
    return true;
}

/*
 * TerGetBufferGr - public extension
 * Returns the graphics object of the drawing buffer.
 */
public Graphics TerGetBufferGr()
{
    // The buffer graphics exists only after the control is created.
    if (!e.IsHandleCreated) e.TerCreateControl();
    return e.BufGr;
}

/*
 *
 * TerSetCtlColor - public extension
 * Sets the background color of the control, repainting it when requested.
 *
 */
public bool TerSetCtlColor(Color BkColor, bool repaint)
{
	if (!e.IsHandleCreated) e.TerCreateControl();

    e.TextDefBkColor = e.TextBorderColor    = BkColor;

	if (repaint) 
		e.TerRepaint(true);
	else
		e.Invalidate();
		
	return true;
}

    }
}
