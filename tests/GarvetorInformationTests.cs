/*
 * Tests drive the static garvetor_information API the way a serial link would: a command is queued
 * on a unit, repeated send_commands_process calls send it, and each reply is fed in byte by byte,
 * then handled by response_process. Both tests call create_infos first, since every unit is
 * reached through static calls.
 */
using System.Text;
using Xunit;

namespace GARVETOR
{
    public class GarvetorInformationTests
    {
        /// <summary>
        /// Each ASCII byte goes to the parser before response_process runs, so the whole reply,
        /// including its line ending, is in place when it is handled.
        /// </summary>
        private static void receive(string line)
        {
            foreach (byte b in Encoding.ASCII.GetBytes(line))
            {
                garvetor_information.com_data_parse(b);
            }
            garvetor_information.response_process();
        }

        [Fact]
        public void reply_goes_to_the_unit_that_was_asked()
        {
            garvetor_information.create_infos();
            garvetor_information.get_info(3).sendCommand("dev");
            // One full round over the 17 queues takes the command of unit 3.
            for (int i = 0; i < 17; i++)
            {
                garvetor_information.send_commands_process();
            }

            receive("VSMD-3\r\n");
            Assert.Equal("VSMD-3", garvetor_information.get_info(3).devInfo);
            Assert.Null(garvetor_information.get_info(0).devInfo);

            // An empty line and a one-letter reply are no device info, and don't throw.
            receive("\n");
            receive("V\n");
            Assert.Equal("VSMD-3", garvetor_information.get_info(3).devInfo);

            receive("mcs=3 cur=1.5\n");
            Assert.True(garvetor_information.get_info(3).isCfg);
            Assert.Equal(3u, garvetor_information.get_info(3).mcs);
        }

        [Fact]
        public void command_line_checks_each_command()
        {
            garvetor_information.create_infos();
            garvetor_information info = garvetor_information.get_info(0);

            // sendCommand returns false when a command lacks its argument, as with pos or zero
            // alone.
            Assert.True(info.sendCommand("pos 100"));
            Assert.Equal(100, info.targetPos);
            Assert.False(info.sendCommand("pos"));
            Assert.True(info.sendCommand("zero start"));
            Assert.False(info.sendCommand("zero"));
        }
    }
}
