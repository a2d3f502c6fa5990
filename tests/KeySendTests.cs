/*
 * Shows a WinForms form with a focused TextBox on its own STA thread and checks that distances are
 * typed into it while EnableSendKey is on. "31..00+00001234" must appear as "123.4 cm". A reading
 * taken while it is off adds nothing, and the next one appends "33.3 cm". The box is read through
 * form.Invoke because it belongs to the UI thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using lanviNia;
using Xunit;

public class KeySendTests
{
    [Fact]
    public void Distance_IsTypedIntoTheFocusedTextBoxWhileSendKeyIsEnabled()
    {
        Stage.Ready();
        DeviceInterface device = Stage.Device;
        Form form = new Form();
        TextBox box = new TextBox();
        ManualResetEvent shown = new ManualResetEvent(false);
        Thread ui = new Thread(() =>
        {
            form.Controls.Add(box);
            form.Shown += (s, e) => { form.Activate(); box.Focus(); shown.Set(); };
            Application.Run(form);
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        Assert.True(shown.WaitOne(10000));
        Func<string> text = () => (string)form.Invoke(new Func<string>(() => box.Text));
        try
        {
            Stage.Clear();
            Stage.Meter.Write("31..00+00001234");
            Assert.True(Stage.Until(() => text() == "123.4 cm"));

            device.EnableSendKey = false;
            Stage.Meter.Write("31..00+00000222");
            // Waiting for the second distance event makes sure the reading taken while send key
            // was off has been handled before it is switched back on.
            Assert.True(Stage.Until(() => Stage.Seen<DoubleDataEventArgs>("distance").Length == 2));
            device.EnableSendKey = true;
            Stage.Meter.Write("31..00+00000333");
            Assert.True(Stage.Until(() => text() == "123.4 cm33.3 cm"), text());
        }
        finally
        {
            device.EnableSendKey = true;
            form.Invoke(new Action(form.Close));
        }
    }
}
